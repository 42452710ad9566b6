/*
 * Plant-eater food that a controller places through Begin; eating it tells that controller,
 * removes the fruit and returns its Food.
 */
using UnityEngine;

/// <summary>
/// Food for plant eaters; tells its controller when it is eaten.
/// </summary>
public class Fruit : MonoBehaviour, IFood
{
    public Food food;
    public float size = 1;
    private IFruitController controller;

    public void Begin(IFruitController controller, Vector3 position)
    {
        this.controller = controller;
        transform.position = position;
    }

    public Food Eat()
    {
        // Begin must have run first, since only Begin sets controller.
        controller.EatFruit();
        // Destroy takes effect at the end of the frame, so food can still be returned after it.
        Destroy(gameObject);
        return food;
    }

    public bool IsDangerous(Creature creature)
    {
        return false;
    }

    public bool IsEatable(Creature creature)
    {
        return !creature.meatEater;
    }

    public Vector2 GetPosition()
    {
        return transform.position;
    }

    public float GetSize()
    {
        return size;
    }
}
