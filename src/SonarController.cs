using System.Collections.Generic;
using Script.Library.Ability;
using UnityEngine;

/// <summary>
/// The screen of Sonar: while active, shows markers where the creatures (and fruits for a plant
/// eater's sonar) are around the player, then ends the ability after sonar.duration seconds.
/// </summary>
public class SonarController : MonoBehaviour
{
    [Header("Requirement")]
    public GameObject marker;

    /// <summary>
    /// Canvas units per world unit
    /// </summary>
    public float scale = 20;

    /// <summary>
    /// Markers further than this from the centre are pulled onto its edge, showing the direction
    /// </summary>
    public float radius = 450;

    private Sonar sonar;
    private float time;
    private readonly List<GameObject> markers = new List<GameObject>();

    public void Begin(Sonar sonar)
    {
        this.sonar = sonar;
        // Hidden until Sonar.Begin activates it.
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        time = 0;
        Clear();
    }

    private void Update()
    {
        if (Info.pause)
            return;
        time += Time.deltaTime;
        if (time >= sonar.duration)
        {
            Clear();
            sonar.creature.EndAbility(sonar);
            return;
        }
        ShowMarkers();
    }

    private void ShowMarkers()
    {
        Vector2 center = sonar.creature.GetPosition();
        int count = 0;
        foreach (Enemy enemy in CreatureController.meatEaters)
            if (enemy)
                Place(count++, (Vector2)enemy.GetPosition() - center);
        foreach (Enemy enemy in CreatureController.plantEaters)
            if (enemy)
                Place(count++, (Vector2)enemy.GetPosition() - center);
        if (sonar.plantEater)
            foreach (Fruit fruit in FindObjectsOfType<Fruit>())
                Place(count++, fruit.GetPosition() - center);
        // Markers left over from earlier frames are hidden.
        for (int i = count; i < markers.Count; i++)
            markers[i].SetActive(false);
    }

    private void Place(int i, Vector2 relative)
    {
        if (i == markers.Count)
            markers.Add(Instantiate(marker, transform));
        GameObject current = markers[i];
        current.SetActive(true);
        current.transform.localPosition = Vector2.ClampMagnitude(relative * scale, radius);
    }

    private void Clear()
    {
        foreach (GameObject current in markers)
            if (current)
                Destroy(current);
        markers.Clear();
    }
}
