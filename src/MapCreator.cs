using System;
using UnityEngine;

/// <summary>
/// Builds the level of the Game scene from a map file that Script.Map.MapGenerator writes: fills
/// Map, makes the water, mountains, fruit trees and decorations of land lands[landId] and puts
/// the player on its start cell. Grass and dirt get no objects, only their grid values.
/// </summary>
public class MapCreator : MonoBehaviour
{
    /// <summary>
    /// Index into lands, chosen by Initializer before Beginning
    /// </summary>
    public static int landId;

    public Land[] lands;

    [Header("Prefabs")]
    /// <summary>
    /// Environment id 1; it covers mountainSize x mountainSize cells around its own cell
    /// </summary>
    public GameObject mountain;

    /// <summary>
    /// One water cell, with a BoxCollider2D on the water layer (4)
    /// </summary>
    public GameObject water;

    /// <summary>
    /// MapGenerator stamps mountains with a 3x3 footprint but writes only the centre
    /// </summary>
    const int mountainSize = 3;

    const int mountainId = 1;

    /// <summary>
    /// File layout (see MapGenerator): player x and y; width and height; width*height terrain
    /// tiles ordered by x, then y; then, for each environment key, a key-and-count line followed by
    /// that many x, y lines. Values on a line are tab-separated. A key is its environment id minus 1.
    /// </summary>
    public void Beginning(string text)
    {
        string[] lines = text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        int line = 0;
        int[] player = Values(lines[line++]);
        int[] size = Values(lines[line++]);
        int width = size[0], height = size[1];
        Map.Begin(width, height);
        for (int x = 0; x < width; ++x)
        {
            for (int y = 0; y < height; ++y)
            {
                Map.terrain[x, y] = int.Parse(lines[line++]);
            }
        }
        while (line < lines.Length)
        {
            int[] header = Values(lines[line++]);
            int id = header[0] + 1;
            for (int i = header[1]; i > 0; --i)
            {
                int[] cell = Values(lines[line++]);
                SetEnvironment(cell[0], cell[1], id);
            }
        }
        Build(lands[landId]);
        // MapGenerator keeps the start cell free of mountains, but decorations and trees placed
        // afterwards may still land on it; the player then starts on the nearest free ground.
        SetPlayerPosition(Map.FindNearlestEmptyPoint(Map.GetPosition(player[0], player[1]), GridType.Terrain));
    }

    /// <summary>
    /// The tab-separated numbers of a line
    /// </summary>
    static int[] Values(string line)
    {
        return Array.ConvertAll(line.Split('\t'), int.Parse);
    }

    void SetEnvironment(int x, int y, int id)
    {
        Map.environment[x, y] = id;
        // Only a mountain is bigger than its cell.
        int half = id == mountainId ? mountainSize / 2 : 0;
        for (int a = x - half; a <= x + half; ++a)
        {
            for (int b = y - half; b <= y + half; ++b)
            {
                if (Map.IsInside(a, b))
                {
                    Map.occupied[a, b] = true;
                }
            }
        }
    }

    void Build(Land land)
    {
        Transform waterParent = CreateParent("Water");
        Transform mountainParent = CreateParent("Mountains");
        Transform foodParent = CreateParent("Food");
        Transform environmentParent = CreateParent("Environment");
        for (int x = 0; x < Map.width; ++x)
        {
            for (int y = 0; y < Map.height; ++y)
            {
                Vector3 position = Map.GetPosition(x, y);
                if (Map.IsWater(x, y))
                {
                    Create(water, position, waterParent);
                }
                int id = Map.environment[x, y];
                if (id == 0)
                {
                    continue;
                }
                GameObject prefab = GetEnvironmentPrefab(land, id, out bool isFood);
                Create(prefab, position, id == mountainId ? mountainParent : isFood ? foodParent : environmentParent);
            }
        }
    }

    /// <summary>
    /// Id 1 is the mountain, ids from 2 are land.food, then land.environment.
    /// </summary>
    GameObject GetEnvironmentPrefab(Land land, int id, out bool isFood)
    {
        isFood = false;
        if (id == mountainId)
        {
            return mountain;
        }
        int index = id - 2;
        if (index < land.food.Length)
        {
            isFood = true;
            return land.food[index];
        }
        return land.environment[index - land.food.Length];
    }

    Transform CreateParent(string name)
    {
        Transform parent = new GameObject(name).transform;
        parent.SetParent(transform, false);
        return parent;
    }

    static void Create(GameObject prefab, Vector3 position, Transform parent)
    {
        Instantiate(prefab, position, Quaternion.identity, parent);
    }

    static void SetPlayerPosition(Vector3 position)
    {
        Library.player.SetPosition(position);
        if (Library.player.creatureController)
        {
            Library.player.creatureController.SetPosition(position);
        }
    }
}
