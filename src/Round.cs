using Script.Library.Ability;
using UnityEngine;

/// <summary>
/// A spine shot by Shooting; hurts the first creature it hits, other than its shooter.
/// </summary>
public class Round : MonoBehaviour
{
    /// <summary>
    /// Seconds a spine flies before it is gone
    /// </summary>
    private const float timeOfLife = 3;

    private Creature creature;
    private Shooting.Data data;
    private bool hit;

    public void Begin(Creature creature, Shooting.Data data, Vector3 velocity)
    {
        this.creature = creature;
        this.data = data;
        GetComponent<Rigidbody2D>().velocity = velocity;
        Destroy(gameObject, timeOfLife);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (hit)
            return;
        Creature other = Info.GetCreatureFromMeat(collision);
        if (!other || other == creature || other.untouchable)
            return;
        hit = true;
        other.SetHealth(-data.damage);
        if (data.poison)
            other.Poison(Engine.durationOfSpikePoisoning);
        Destroy(gameObject);
    }
}
