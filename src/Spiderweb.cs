using Script.Library.Ability;
using UnityEngine;

/// <summary>
/// A web left behind a creature by Cobweb; holds the creatures that walk into it.
/// </summary>
public class Spiderweb : MonoBehaviour
{
    private Creature creature;
    private Cobweb.Data data;

    public void Begin(Creature creature, Cobweb.Data data)
    {
        this.creature = creature;
        this.data = data;
        transform.position = creature.GetPositionOfTheEndOfTheBody();
        transform.localScale = data.scale;
        Destroy(gameObject, data.timeOfLife);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Creature other = Info.GetCreatureFromMeat(collision);
        // Spiders walk over webs, the caster over its own, and flying or hidden creatures pass by.
        if (!other || other == creature || other.webWalker || other.untouchable)
            return;
        other.Stun(data.duration);
    }
}
