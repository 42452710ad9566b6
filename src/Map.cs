using UnityEngine;

/// <summary>
/// Grids of the current level, filled by MapCreator. Cell (x, y) lies at world position
/// (x, y) * Engine.fieldSize, and a world position belongs to the cell that it rounds to.
/// </summary>
public static class Map
{
    /// <summary>
    /// Size of the map in cells
    /// </summary>
    public static int width, height;

    /// <summary>
    /// Terrain tile id of every cell as the map file holds it: 0 grass, 1..13 water, 14 and
    /// above dirt
    /// </summary>
    public static int[,] terrain = new int[0, 0];

    /// <summary>
    /// Environment id of the object that stands on the cell: 0 none, 1 mountain, then food, then
    /// decoration (see Land)
    /// </summary>
    public static int[,] environment = new int[0, 0];

    /// <summary>
    /// Cells covered by any environment object; a mountain covers more than its own cell
    /// </summary>
    public static bool[,] occupied = new bool[0, 0];

    public const int firstWaterTile = 1, firstDirtTile = 14;

    /// <summary>
    /// Starts an empty map of grass: no water and no environment.
    /// </summary>
    public static void Begin(int width, int height)
    {
        Map.width = width;
        Map.height = height;
        terrain = new int[width, height];
        environment = new int[width, height];
        occupied = new bool[width, height];
    }

    public static bool IsInside(int x, int y)
    {
        return x >= 0 && x < width && y >= 0 && y < height;
    }

    public static Vector2Int GetCell(Vector3 position)
    {
        return new Vector2Int(Mathf.RoundToInt(position.x / Engine.fieldSize), Mathf.RoundToInt(position.y / Engine.fieldSize));
    }

    public static Vector3 GetPosition(int x, int y)
    {
        return new Vector3(x * Engine.fieldSize, y * Engine.fieldSize);
    }

    public static bool IsWater(int x, int y)
    {
        return terrain[x, y] >= firstWaterTile && terrain[x, y] < firstDirtTile;
    }

    /// <summary>
    /// Terrain: ground a creature can stand on, so no water and no environment object. Soil:
    /// grass or dirt with no environment object, where a mushroom may grow. Off the map nothing
    /// is empty.
    /// </summary>
    public static bool IsEmpty(int x, int y, GridType type)
    {
        if (!IsInside(x, y) || occupied[x, y])
        {
            return false;
        }
        switch (type)
        {
            case GridType.Terrain:
                return !IsWater(x, y);
            case GridType.Soil:
                return terrain[x, y] == 0 || terrain[x, y] >= firstDirtTile;
            default:
                return false;
        }
    }

    /// <summary>
    /// Position in world units
    /// </summary>
    public static bool IsEmpty(Vector3 position, GridType type)
    {
        Vector2Int cell = GetCell(position);
        return IsEmpty(cell.x, cell.y, type);
    }

    /// <summary>
    /// Searches square rings around the cell of position, nearest ring first, and returns the
    /// world position of the empty cell closest to it in the first ring that holds one. When
    /// the whole map is full, position comes back unchanged.
    /// </summary>
    public static Vector3 FindNearlestEmptyPoint(Vector3 position, GridType type)
    {
        Vector2Int cell = GetCell(position);
        // The ring that reaches the farthest corner of the map ends the search, also for a
        // position off the map.
        int maxRadius = Mathf.Max(Mathf.Max(Mathf.Abs(cell.x), Mathf.Abs(width - 1 - cell.x)),
            Mathf.Max(Mathf.Abs(cell.y), Mathf.Abs(height - 1 - cell.y)));
        for (int radius = 0; radius <= maxRadius; ++radius)
        {
            int bestX = 0, bestY = 0, bestDistance = int.MaxValue;
            for (int dx = -radius; dx <= radius; ++dx)
            {
                // The first and last column of the ring take every cell, the others only their
                // two ends.
                int step = dx == -radius || dx == radius ? 1 : 2 * radius;
                for (int dy = -radius; dy <= radius; dy += step)
                {
                    int x = cell.x + dx, y = cell.y + dy;
                    int distance = dx * dx + dy * dy;
                    if (distance < bestDistance && IsEmpty(x, y, type))
                    {
                        bestX = x;
                        bestY = y;
                        bestDistance = distance;
                    }
                }
            }
            if (bestDistance != int.MaxValue)
            {
                return GetPosition(bestX, bestY);
            }
        }
        return position;
    }
}
