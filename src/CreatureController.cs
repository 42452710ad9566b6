/*
 * Spawns enemies on a timer at random free spots on a ring around the player, picks plant-eater or
 * meat-eater templates by weighted chance, and records each enemy in a static list for its diet.
 * The ring radius comes from this object's circle trigger. A creature that leaves the trigger is
 * destroyed and removed from both the count and its list. The static helpers let food objects tell
 * the meat eaters hunting them to stop or flee.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreatureController : MonoBehaviour
{
    /// <summary>
    /// Static so the helpers can reach them without an instance; Start clears them because static
    /// data outlives a scene reload.
    /// </summary>
    static public List<Enemy> meatEaters = new List<Enemy>();
    static public List<Enemy> plantEaters = new List<Enemy>();
    [Header("State")]
    public int amountOfEnemies;
    public GameObject[] meatEnemies;
    public GameObject[] plantEnemies;
    [Header("Requirement")]
    public Transform transform;
    float newCreation;
    static public int distance;
    static public float probabilityOfWeakPlantEater;
    const int maxAmountOfEnemies = 11;
    const float timeBetweenEnemyCreation = 0.27f;
    const float additionalTimeBetweenEnemyCreation = 0.035f;
    const float dangerousEnemiesProbability = 0.55f;
    void Start()
    {
        Library.creatureController = this;
        // Ten units inside the trigger radius, truncated to int, so spawned enemies start within
        // the trigger instead of leaving it at once.
        distance = (int)(GetComponent<CircleCollider2D>().radius - 10f);
        meatEaters.Clear();
        plantEaters.Clear();
    }
    void Update()
    {
        if (amountOfEnemies < maxAmountOfEnemies && Time.timeSinceLevelLoad >= newCreation)
        {
            CreateEnemy();
        }
    }
    static public void SendInformationToAggressors(IFood target)
    {
        foreach (Enemy enemy in meatEaters)
        {
            if (enemy.target == target)
            {
                if (!target.IsEatable(enemy))
                {
                    enemy.EndEat();
                    if (target.IsDangerous(enemy))
                    {
                        enemy.RunAway(target);
                    }
                }
            }
        }
    }
    static public void WipeAggressorsInformation(IFood target)
    {
        foreach (Enemy enemy in meatEaters)
        {
            if (enemy.target == target)
            {
                enemy.EndEat();
            }
        }
    }
    void CreateEnemy()
    {
        int noSpace = 0;
        Vector3 position;
        Vector3 center = Library.player.GetPosition();
        do
        {
            position = center + Main.RandomNormalizedVector3() * distance;
            // Gives up after eleven occupied spots; newCreation stays unchanged, so Update tries
            // again on the next frame.
            if (noSpace++ > 10)
            {
                return;
            }
        } while (!Map.IsEmpty(position, GridType.Terrain));
        GameObject template;
        if (Random.value < 0.25f)
        {
            // Which of the two templates is used depends on whether a random value exceeds
            // probabilityOfWeakPlantEater.
            template = plantEnemies[(probabilityOfWeakPlantEater < Random.value).ToInt()];
        }
        else
        {
            float p = Random.value;
            // Cubing skews toward low ids: id 0 for p below about 0.53, 1 below 0.79, 2 below
            // 0.94, else 3.
            int id = (int)(p * p * p * 3f + dangerousEnemiesProbability);
            template = meatEnemies[id];
        }
        GameObject gameObject = Instantiate(template);
        Enemy enemy = gameObject.GetComponent<Enemy>();
        enemy.Begin(position);
        GetCreatureList(enemy).Add(enemy);
        // Delay grows with the count: with five enemies after the increment, the next spawn waits
        // 0.27 + 0.035 * 5 = 0.445 s.
        newCreation = Time.timeSinceLevelLoad + timeBetweenEnemyCreation + additionalTimeBetweenEnemyCreation * ++amountOfEnemies;
    }
    void OnTriggerExit2D(Collider2D collision)
    {
        Creature creature = Info.GetCreatureFromMeat(collision);
        try
        {
            if (creature)
            {
                DestroyCreature(creature as Enemy);
            }
            else
            {
                Destroy(collision.gameObject);
            }
        }
        catch (System.Exception)
        {
            Debug.Log(collision + "\t\t" + collision.transform.position);
        }
    }
    public void DestroyCreature(Enemy enemy)
    {
        amountOfEnemies--;
        GetCreatureList(enemy).Remove(enemy);
        Destroy(enemy.gameObject);
    }
    public List<Enemy> GetCreatureList(Enemy enemy)
    {
        return enemy.meatEater ? meatEaters : plantEaters;
    }
    public void SetPosition(Vector3 position)
    {
        transform.position = position;
    }
}
