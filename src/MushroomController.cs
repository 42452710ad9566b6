/*
 * Spawns mushroom objects from the static mushrooms prefabs, one every 0.65 seconds of level time
 * while amountOfMushrooms is below 50. Each spawn passes this controller to Fruit.Begin, and
 * EatFruit lowers the count so another can spawn.
 */
using UnityEngine;

public class MushroomController : MonoBehaviour, IFruitController
{
    [Header("State")]
    public int amountOfMushrooms;
    public static GameObject[] mushrooms;
    const int maxAmountOfMushrooms = 50;
    const float timeBetweenMushroomCreation = 0.65f;

    private float newCreation;

    void Update()
    {
        if (amountOfMushrooms >= maxAmountOfMushrooms || Time.timeSinceLevelLoad < newCreation)
            return;

        CreateMushroom();
    }

    private void CreateMushroom()
    {
        // Random.value above 0.7 picks prefab 1, so about 30% of spawns use it and the rest use
        // prefab 0.
        var type = Random.value > 0.7f ? 1 : 0;
        var mushroom = Instantiate(mushrooms[type]);
        var position = Map.FindNearlestEmptyPoint(new Vector3(Random.Range(0, Map.width), Random.Range(0, Map.height)) * 2, GridType.Soil);
        mushroom.GetComponent<Fruit>().Begin(this, position);
        newCreation = Time.timeSinceLevelLoad + timeBetweenMushroomCreation;
        amountOfMushrooms++;
    }

    public void EatFruit()
    {
        amountOfMushrooms--;
    }
}
