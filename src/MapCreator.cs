using System;
using System.Globalization;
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
        var reader = new MapReader(text);
        int[] player = reader.Next(2);
        int[] size = reader.Next(2);
        int width = size[0], height = size[1];
        if (width <= 0 || height <= 0)
        {
            throw new FormatException("Map size " + width + " x " + height + " is not valid");
        }
        Map.Begin(width, height);
        for (int x = 0; x < width; ++x)
        {
            for (int y = 0; y < height; ++y)
            {
                Map.terrain[x, y] = reader.Next(1)[0];
            }
        }
        while (!reader.End)
        {
            int[] header = reader.Next(2);
            int id = header[0] + 1;
            for (int i = header[1]; i > 0; --i)
            {
                int[] cell = reader.Next(2);
                SetEnvironment(cell[0], cell[1], id);
            }
        }
        Build(lands[landId]);
        // MapGenerator keeps the start cell free of mountains, but decorations and trees placed
        // afterwards may still land on it; the player then starts on the nearest free ground.
        SetPlayerPosition(Map.FindNearlestEmptyPoint(Map.GetPosition(player[0], player[1]), GridType.Terrain));
    }

    void SetEnvironment(int x, int y, int id)
    {
        if (!Map.IsInside(x, y))
        {
            Debug.LogWarning("Environment " + id + " off the map at " + x + " " + y);
            return;
        }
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
                if (prefab == null)
                {
                    Debug.LogWarning("No prefab for environment " + id + " in " + land.Name);
                    continue;
                }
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
        int foodLength = land.food == null ? 0 : land.food.Length;
        if (index >= 0 && index < foodLength)
        {
            isFood = true;
            return land.food[index];
        }
        index -= foodLength;
        if (land.environment != null && index >= 0 && index < land.environment.Length)
        {
            return land.environment[index];
        }
        return null;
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
        // Without a player (a tool or a test that only builds the map) there is nothing to move.
        if (!Library.player)
        {
            return;
        }
        Library.player.SetPosition(position);
        if (Library.player.creatureController)
        {
            Library.player.creatureController.SetPosition(position);
        }
    }

    /// <summary>
    /// Reads the lines of a map file one at a time, skipping blank lines.
    /// </summary>
    class MapReader
    {
        readonly string[] lines;
        int line;

        public MapReader(string text)
        {
            lines = text.Split('\n');
            SkipBlank();
        }

        public bool End
        {
            get { return line >= lines.Length; }
        }

        /// <summary>
        /// The next line as count numbers; fewer numbers or the end of the text is an error.
        /// </summary>
        public int[] Next(int count)
        {
            if (End)
            {
                throw new FormatException("Map file ends early, " + count + " values expected");
            }
            string[] values = lines[line].Split(new[] { '\t', ' ', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            if (values.Length < count)
            {
                throw new FormatException("Map file line " + (line + 1) + " has " + values.Length + " values, " + count + " expected");
            }
            var result = new int[count];
            for (int i = 0; i < count; ++i)
            {
                result[i] = int.Parse(values[i], NumberStyles.Integer, CultureInfo.InvariantCulture);
            }
            ++line;
            SkipBlank();
            return result;
        }

        void SkipBlank()
        {
            while (line < lines.Length && lines[line].Trim().Length == 0)
            {
                ++line;
            }
        }
    }
}
