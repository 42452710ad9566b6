using System.Collections.Generic;
using Script.Library.Ability;
using UnityEngine;

/// <summary>
/// Holds the prefabs of a scene and hands them to the static slots that the scripts read.
/// </summary>
public class Models : MonoBehaviour
{
    public GameObject bomb, cobweb, spine, sonarController, healthBar;
    public GameObject[] mushrooms, parts, mouths;

    void Awake()
    {
        AirBomb.gameObject = bomb;
        Cobweb.cobweb = cobweb;
        Shooting.spine = spine;
        Sonar.sonarController = sonarController;
        Enemy.healthBarObject = healthBar;
        MushroomController.mushrooms = mushrooms;
        Info.Body.allParts = new Dictionary<string, GameObject>();
        foreach (GameObject part in parts)
        {
            Info.Body.allParts[part.name] = part;
        }
        Info.Body.mouth = mouths;
    }
}
