/*
 * Relays trigger contacts to its enemy: it flees dangerous food, otherwise it chases eatable food.
 */
using UnityEngine;

public class Sensor : MonoBehaviour
{
    [Header("Requirement")]
    public Enemy enemy;

    private void OnTriggerEnter2D(Collider2D collision) => React(collision);

    private void React(Collider2D collision)
    {
        IFood food = collision.GetComponent<IFood>();
        if (food == null) return;

        if (food.IsDangerous(enemy)) enemy.RunAway(food);
        else if (food.IsEatable(enemy))
        {
            // The enemy switches only if it has no target or the new food is nearer than the
            // current one.
            if (enemy.target == null || Vector2.Distance(food.GetPosition(), enemy.rigidbody.position) <
                Vector2.Distance(enemy.target.GetPosition(), enemy.rigidbody.position))
                enemy.GoEat(food);
        }
    }
}
