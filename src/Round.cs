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
    private Vector3 velocity;
    private Rigidbody2D body;
    private bool hit;

    public void Begin(Creature creature, Shooting.Data data, Vector3 velocity)
    {
        this.creature = creature;
        this.data = data;
        this.velocity = velocity;
        body = GetComponent<Rigidbody2D>();
        if (body)
            body.velocity = velocity;
        Destroy(gameObject, timeOfLife);
    }

    private void Update()
    {
        // A spine without a rigidbody is moved here.
        if (data != null && !body)
            transform.position += velocity * Time.deltaTime;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (data == null || hit)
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
