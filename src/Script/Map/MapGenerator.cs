/*
 * Generates six random tile maps, numbered 10 to 15, for every land in mapCreator.lands when the
 * component wakes, and writes each one to a tab-separated text file under
 * Assets/Resources/Maps/<land name>. Each map is built in layers that share the width-by-height
 * arrays. groundTypes gets type 1 cells from lakes and rivers; grid is seeded from those cells and
 * then marks every cell claimed by mountains, fruit trees and decorations; environmentTypes
 * records what stands on each claimed cell. The order of steps matters: placement helpers test
 * grid, ClearPath carves routes from the player spawn before trees and decorations are added, and
 * dirt is laid last on the remaining type 0 ground. Saving turns ground types into tile ids
 * through neighbour-mask smoothing, then lists environment objects grouped by type.
 */
namespace Script.Map
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using UnityEngine;

    using static Extension;
    using static Main;

    public class MapGenerator : MonoBehaviour
    {
        /// <summary>
        /// Per-cell cost that GetOccupationInfo sums over square blocks; size widens the area that
        /// some implementations test.
        /// </summary>
        private delegate int IsPlaceOccupied(int x, int y, int size = 0);

        public MapCreator mapCreator;
        [Header("Size")]
        public int height = 128;
        public int width = 128;

        /// <summary>
        /// True for cells that block placement and test-mode pathfinding: seeded from type 1
        /// ground, set by SetEnvironmentType footprints, and cleared by SciezkaWytyczenie and
        /// SmoothTerrain.
        /// </summary>
        private bool[,] grid;
        /// <summary>
        /// Ground per cell: 0 untouched, 1 from CreateLake and CreateRiver, 2 from CreateDirt.
        /// </summary>
        private int[,] groundTypes;
        /// <summary>
        /// 0 for empty, 1 for mountains, 2 up to 1 + land.food.Length for fruit trees, and higher
        /// values for decorations.
        /// </summary>
        private int[,] environmentTypes;
        private int amountOfEnvironmentObjects;

        /// <summary>
        /// Nine-bit neighbour masks that SmoothTerrain matches for ground types other than 1; the
        /// row index becomes setX and the column index becomes setY in the tile id.
        /// </summary>
        private readonly int[][] combination = new int[][]
        {
                new []{186, 184, 152, 507},
                new []{186, 178, 176, 510},
                new []{186, 58, 50, 447},
                new []{186, 154, 26, 255}
        };

        /// <summary>
        /// Same layout as combination, used instead when the cell's ground type is 1.
        /// </summary>
        private readonly int[][] combinationW = new int[][]
        {
                new []{186, 504, 216, 507},
                new []{186, 438, 432, 510},
                new []{186, 63, 54, 447},
                new []{186, 219, 27, 255}
        };

        /// <summary>
        /// Base tile offset per ground type, multiplied by the type in SmoothTerrain: type 1 starts
        /// at 1 * 1 = 1, and type 2 at 2 * 7 = 14.
        /// </summary>
        private readonly int[] terrainAddition = {0, 1, 7};

        private Land land;

        private StreamWriter stream;
        /// <summary>
        /// Per-block occupancy filter read by GetFreeSurface. It is set only while CreateFruitTrees
        /// runs and is null otherwise, so other callers skip the 80% cutoff.
        /// </summary>
        private int[,] occupationInfo;
        private int playerPositionX;
        private int playerPositionY;

        private void Awake()
        {
            for (var i = 0; i < mapCreator.lands.Length; i++)
            {
                land = mapCreator.lands[i];
                // Sets Jezioro.ilosc and Rzeka.ilosc before this land's maps are built, because
                // CreateLakes and CreateRivers read them.
                SetVariables(land.Name);

                if (!Directory.Exists("Assets/Resources/Maps/" + land.Name))
                {
                    Directory.CreateDirectory("Assets/Resources/Maps/" + land.Name);
                }

                // Six maps per land, saved as 10.txt through 15.txt.
                for (var iterator = 10; iterator < 16; iterator++)
                {
                    // groundTypes is rebuilt for each map. Lakes must come before rivers because
                    // CreateRivers only starts from a type 1 cell.
                    groundTypes = new int[width, height];

                    CreateLakes();
                    CreateRivers();

                    // grid starts out blocking every type 1 cell, so mountains, the spawn point
                    // and trees keep off lake and river cells.
                    grid = new bool[width, height];
                    environmentTypes = new int[width, height];

                    for (var index1 = 0; index1 < width; index1++)
                    for (var index2 = 0; index2 < height; index2++)
                        grid[index1, index2] = groundTypes[index1, index2] == 1;

                    CreateMountainRanges();
                    SetPlayerPosition();
                    ClearPath();
                    CreateFruitTrees();
                    CreateDecoration();
                    CreateDirt();

                    // Output layout: player x and y, then width and height, then one tile id per
                    // line, then the environment groups. Each WriteArgs call writes one
                    // tab-separated line.
                    stream = File.CreateText($"Assets/Resources/Maps/{land.Name}/{iterator}.txt");

                    WriteArgs(playerPositionX, playerPositionY);
                    WriteArgs(width, height);

                    SaveTerrain();
                    SaveEnvironment();

                    stream.Close();
                }
            }
        }

        /// <summary>
        /// "Desert" gives fewer lakes and rivers (4 and 1) than any other name (8 and 3).
        /// </summary>
        private void SetVariables(string name)
        {
            switch (name)
            {
                case "Desert":
                    Jezioro.ilosc = 4;
                    Rzeka.ilosc = 1;
                    break;
                default:
                    Jezioro.ilosc = 8;
                    Rzeka.ilosc = 3;
                    break;
            }
        }

        /// <summary>
        /// Picks a block with the lowest summed occupancy. While occupationInfo is set, blocks with at least
        /// 80% of their cells occupied in it are left out of the minimum and the draw. Example: blockSize 16
        /// gives (int)(256 * 0.8) = 204.
        /// </summary>
        private void GetFreeSurface(int blockSize, out int x, out int y, IsPlaceOccupied operation, int size = 0)
        {
            // The out arguments are filled in declaration order, so the local blockWidth receives
            // height / blockSize and blockHeight receives width / blockSize; metric's first index
            // is therefore the x block. On the default 128 by 128 map with blockSize 16, both are
            // 8.
            GetBlocksSize(blockSize, out var blockWidth, out var blockHeight);

            var metric = GetOccupationInfo(blockSize, operation, size);

            var min = int.MaxValue;
            var percent = (int) (blockSize * blockSize * 0.8f);

            for (var index1 = 0; index1 < blockHeight; index1++)
            for (var index2 = 0; index2 < blockWidth; index2++)
            {
                // Blocks at or above the cutoff are given int.MaxValue, so the draw below never
                // settles on them.
                if (occupationInfo == null || occupationInfo[index1, index2] < percent)
                    min = Mathf.Min(min, metric[index1, index2]);
                else
                    metric[index1, index2] = int.MaxValue;
            }


            // Draws blocks at random until one matches the minimum, so tied blocks are equally
            // likely. After about 10000 misses it logs and keeps the last draw, which may not be a
            // minimum block.
            var iteration = 0;
            do
            {
                x = UnityEngine.Random.Range(0, blockHeight);
                y = UnityEngine.Random.Range(0, blockWidth);
            } while (metric[x, y] > min && iteration++ < 10000);

            if (iteration >= 10000)
                Debug.Log("!!!!!!!!!!!!!!!!!!\t\t" + min + "\t\t" + (occupationInfo == null));
        }

        /// <summary>
        /// Adds operation for every cell into the block that contains it; with blockSize 16, cell
        /// (37, 5) adds to metric[2, 0]. Cells beyond the last whole block would index past the
        /// array, so width and height are expected to be multiples of blockSize.
        /// </summary>
        private int[,] GetOccupationInfo(int blockSize, IsPlaceOccupied operation, int size = 0)
        {
            GetBlocksSize(blockSize, out var blockWidth, out var blockHeight);


            var metric = new int[blockHeight, blockWidth];

            for (var index1 = 0; index1 < width; index1++)
            {
                for (var index2 = 0; index2 < height; index2++)
                {
                    metric[index1 / blockSize, index2 / blockSize] += operation(index1, index2, size);
                }
            }

            return metric;
        }

        private void GetBlocksSize(int blockSize, out int blockHeight, out int blockWidth)
        {
            blockHeight = height / blockSize;
            blockWidth = width / blockSize;
        }

        /// <summary>
        /// Tests the square of side 2 * (size / 2) + 1 around (x, y). Any out-of-range or grid cell
        /// makes it return (1 + 2 * size) squared, otherwise 0. Size 0 gives 1; size 3 tests 3 by 3
        /// and gives 49; size 4 tests 5 by 5 and gives 81. Block sums therefore weigh blocked cells
        /// more heavily for bigger objects.
        /// </summary>
        private int IsEnvironmentOccupied(int x, int y, int size = 0)
        {
            var halfSize = size / 2;
            for (var index1 = -halfSize; index1 <= halfSize; index1++)
            for (var index2 = -halfSize; index2 <= halfSize; index2++)
            {
                if (IsOutOfRange(x + index1, y + index2) || grid[x + index1, y + index2])
                    return (1 + size * 2) * (1 + size * 2);
            }

            return 0;
        }

        /// <summary>
        /// Counts cells holding a fruit tree or decoration (type above 1). No decorations exist yet
        /// during CreateFruitTrees, so there it counts trees and spreads them over blocks.
        /// </summary>
        private int IsFoodOccupied(int x, int y, int size = 0)
        {
            return (environmentTypes[x, y] > 1).ToInt();
        }

        /// <summary>
        /// Counts type 1 ground, which lets CreateLakes favour blocks with the fewest type 1 cells.
        /// </summary>
        private int IsGroundOccupied(int x, int y, int size = 0)
        {
            return (groundTypes[x, y] == 1).ToInt();
        }

        /// <summary>
        /// Groups cell coordinates by value minus 1 and skips 0, so mountains (1) fall under key 0
        /// and the first fruit tree type falls under key 1.
        /// </summary>
        private Dictionary<int, List<Vector2Int>> Convert(int[,] array)
        {
            var result = new Dictionary<int, List<Vector2Int>>();

            for (var index1 = 0; index1 < array.GetLength(0); index1++)
            {
                for (var index2 = 0; index2 < array.GetLength(1); index2++)
                {
                    var id = array[index1, index2] - 1;

                    if (id < 0)
                        continue;

                    if (!result.ContainsKey(id))
                        result.Add(id, new List<Vector2Int>());

                    result[id].Add(new Vector2Int(index1, index2));
                }
            }

            result.OrderBy(o => o.Key);
            return result;
        }

        /// <summary>
        /// Adds decorations to each 4 by 4 block until its count of blocked cells reaches amount.
        /// With rozmiarBloku 4 and procentPokryciaBloku 0.07, amount is (int)(16 * 0.07) = 1, so
        /// only blocks with no blocked cell get one.
        /// </summary>
        private void CreateDecoration()
        {
            var id = 2 + land.food.Length;
            var size = Dekoracja.rozmiarBloku;
            var array = GetOccupationInfo(size, IsEnvironmentOccupied, 0);
            var amount = (int) (size * size * Dekoracja.procentPokryciaBloku);
            for (var index1 = 0; index1 < array.GetLength(0); index1++)
            for (var index2 = 0; index2 < array.GetLength(1); index2++)
            {
                // The post-increment counts the decoration about to be placed, so each pass raises
                // the block's tally by one.
                while (array[index1, index2]++ < amount)
                {
                    int x, y;
                    // Retries random cells inside the block until one is free. With amount 1 the
                    // block had no blocked cells, so the first draw succeeds.
                    do
                    {
                        x = UnityEngine.Random.Range(index1 * size, (index1 + 1) * size);
                        y = UnityEngine.Random.Range(index2 * size, (index2 + 1) * size);
                    } while (IsEnvironmentOccupied(x, y).ToBool());

                    // Decoration ids start after the fruit ids, at 2 + land.food.Length, with one
                    // id per land.environment entry.
                    SetEnvironmentType(x, y, id + UnityEngine.Random.Range(0, land.environment.Length), 0);
                }
            }
        }

        private void CreateFruitTrees()
        {
            int x, y;
            var amount = Roslina.ilosc;
            var size = Roslina.rozmiarBloku;
            // occupationInfo is taken once, before the loop, so the 80% cutoff reflects mountains
            // and other cells blocked earlier, not trees placed in this loop. It is reset to null
            // at the end.
            occupationInfo = GetOccupationInfo(size, IsEnvironmentOccupied, 0);
            while (amount-- > 0)
            {
                // Picks the 16 by 16 block that holds the fewest trees among those below the
                // cutoff.
                GetFreeSurface(size, out x, out y, IsFoodOccupied, 0);
                int a, b;
                do
                {
                    a = UnityEngine.Random.Range(x * size, (x + 1) * size);
                    b = UnityEngine.Random.Range(y * size, (y + 1) * size);
                } while (IsEnvironmentOccupied(a, b).ToBool());

                // Random fruit id from 2 to 1 + land.food.Length; each tree takes a single cell.
                SetEnvironmentType(a, b, 2 + UnityEngine.Random.Range(0, land.food.Length), 0);
            }

            occupationInfo = null;
        }

        private static class Dekoracja
        {
            public static int rozmiarBloku = 4;
            public static float procentPokryciaBloku = 0.07f;
        }

        private static class Roslina
        {
            public static int rozmiarBloku = 16;
            public static int ilosc = 60;
        }

        /// <summary>
        /// Lays mountains on a diamond of points 3 cells apart, centred on (startX, startY). The
        /// column index runs from -size to size, and the half-height grows by one up to the centre,
        /// then shrinks. The gap chance rises by 0.2 per column: for size 2, the columns hold 1, 3,
        /// 5, 3 and 1 points, kept with chance 0.9, 0.7, 0.5, 0.3 and 0.1. The local height hides
        /// the map's height field.
        /// </summary>
        private void CreateMountainRange(int startX, int startY, int mountainSize)
        {
            var chance = PasmoGorskie.startowePrawdopodobienstwoLuki;
            var height = 0;
            // Random.Range with int bounds excludes the maximum, so size is 1 to 3.
            var size = UnityEngine.Random.Range(PasmoGorskie.minimalnyRozmiar, PasmoGorskie.maksymalnyRozmiar);
            for (var index = -size; index <= size; index++)
            {
                for (var step = -height; step <= height; step++)
                {
                    var x = startX + index * 3;
                    var y = startY + step * 3;
                    if (UnityEngine.Random.value > chance)
                        SetEnvironmentType(x, y, 1, mountainSize);
                }

                if (index < 0) height++;
                else height--;

                chance += PasmoGorskie.krokowePrawdopodobienstwoLuki;
            }
        }

        private void CreateMountainRanges()
        {
            int x, y;
            const int size = 3;
            var blockSize = PasmoGorskie.rozmiarBloku;
            for (var index = 0; index < PasmoGorskie.ilosc; index++)
            {
                // Chooses the 16 by 16 block with the least occupancy, where each cell with a
                // blocked 3 by 3 window weighs 49. It then retries start cells until their own 3
                // by 3 window is free.
                GetFreeSurface(blockSize, out x, out y, IsEnvironmentOccupied, size);
                int a, b;
                do
                {
                    a = UnityEngine.Random.Range(x * blockSize, (x + 1) * blockSize);
                    b = UnityEngine.Random.Range(y * blockSize, (y + 1) * blockSize);
                } while (IsEnvironmentOccupied(a, b, size).ToBool());

                CreateMountainRange(a, b, size);
            }
        }

        private static class PasmoGorskie
        {
            public static int maksymalnyRozmiar = 4;
            public static int minimalnyRozmiar = 1;
            public static float startowePrawdopodobienstwoLuki = 0.1f;
            public static float krokowePrawdopodobienstwoLuki = 0.2f;
            public static int rozmiarBloku = 16;
            public static int ilosc = 5;
        }

        /// <summary>
        /// Claims the whole footprint in grid but stores the type only at the centre cell. A
        /// blocked or partly out-of-range footprint places nothing, which also keeps the grid
        /// writes in bounds.
        /// </summary>
        private void SetEnvironmentType(int x, int y, int type, int size)
        {
            if (IsEnvironmentOccupied(x, y, size).ToBool())
                return;

            size /= 2;
            for (var index1 = -size; index1 <= size; index1++)
            {
                for (var index2 = -size; index2 <= size; index2++)
                    grid[x + index1, y + index2] = true;
            }

            environmentTypes[x, y] = type;
            amountOfEnvironmentObjects++;
        }

        /// <summary>
        /// Checks reachability from the player to evenly spaced points on a square inset from the
        /// edges, then for each side carves a path to one unreachable point chosen at random. On a
        /// 128 by 128 map the inset is 128 * 128 / 1024 = 16 and iterator is (128 - 32) / 16 = 6.
        /// The corners are (16,16), (16,112), (112,112) and (112,16), and each side is walked in 6
        /// steps of 16 cells.
        /// </summary>
        public void ClearPath()
        {
            var distanseToMeta = width * height / 1024;
            var iterator = (width - distanseToMeta * 2) / distanseToMeta;

            var playerPosition = new Vector2Int(playerPositionX, playerPositionY);

            Vector2Int[] points =
            {
                new Vector2Int(distanseToMeta, distanseToMeta),
                new Vector2Int(distanseToMeta, height - distanseToMeta),
                new Vector2Int(width - distanseToMeta, height - distanseToMeta),
                new Vector2Int(width - distanseToMeta, distanseToMeta)
            };

            for (var index = 0; index < 4; index++)
            {
                var end = points[(index + 1) % 4];
                var step = (end - points[index]);
                step.Set(step.x / iterator, step.y / iterator);

                var position = points[index];
                var list = new List<Vector2Int>();
                // The walk stops only when position lands exactly on end, which needs the side
                // length to divide evenly by iterator. The end corner is checked as the start of
                // the next side.
                while (position != end)
                {
                    // Test mode treats grid cells as walls, so a point counts as unreachable when
                    // blocked cells cut it off.
                    if (!FindPath(playerPosition, position, true))
                        list.Add(position);
                    position += step;
                }

                if (list.Count > 0)
                    FindPath(playerPosition, list[UnityEngine.Random.Range(0, list.Count)], false);
            }
        }

        /// <summary>
        /// Best-first search over four neighbours. The open list is kept sorted by distance to cel
        /// plus distance from poczatek plus accumulated cost, and parallel lists hold the cell, its
        /// score, its parent's index in path and its cost. Cells are marked in tablica when queued,
        /// so each cell is queued at most once.
        /// </summary>
        public bool FindPath(Vector2Int poczatek, Vector2Int cel, bool test)
        {
            var path = new List<Vector2Int>();
            var pathMaker = new List<int>();
            var lista = new List<Vector2Int>();
            var weight = new List<float>();
            var listaTworca = new List<int>();
            var cost = new List<int>();
            int ile = 0;
            var tablica = new bool[width, height];

            var porownanie = new Vector2Int[]
            {
                Vector2Int.up, Vector2Int.down, Vector2Int.right, Vector2Int.left
            };
            lista.Add(poczatek);
            weight.Add(0);
            listaTworca.Add(0);
            cost.Add(0);
            tablica[poczatek.x, poczatek.y] = true;
            Vector2Int now;
            var counter = 0;
            while (true)
            {
                // When the open list runs empty the target was not reached, yet the method still
                // returns true if fewer than 15 cells were expanded.
                if (0 >= lista.Count)
                    return counter < 15;

                now = lista[0];
                // path and pathMaker record each expanded cell and its parent. ile always equals
                // the index just added here, so the children queued below point back to this cell.
                path.Add(now);
                pathMaker.Add(listaTworca[0]);
                var newCost = cost[0];
                lista.RemoveAt(0);
                weight.RemoveAt(0);
                listaTworca.RemoveAt(0);
                cost.RemoveAt(0);
                // The goal test happens on expansion, not when a cell is queued, so the target is
                // found only once it reaches the front of the list.
                if (now == cel)
                {
                    if (!test)
                        SciezkaWytyczenie(path, pathMaker, ile, poczatek, cel);
                    return true;
                }


                for (var index = 0; index < 4; index++)
                {
                    var position = (now + porownanie[index]);

                    if (IsOutOfRange(position.x, position.y) || (test && grid[position.x, position.y]) || tablica[position.x, position.y])
                        continue;

                    // Each blocked cell entered adds 100, so in non-test mode the route crosses
                    // obstacles only where going around costs more.
                    var newCostTemp = newCost + grid[position.x, position.y].ToInt() * 100;
                    var wartosc = Vector2Int.Distance(position, cel) + Vector2Int.Distance(position, poczatek) + newCostTemp;
                    // BinarySearch returns the bitwise complement of the insertion point when the
                    // score is absent, and ~ turns it back into an index that keeps weight sorted.
                    var position2 = weight.BinarySearch(wartosc);
                    if (position2 < 0) position2 = ~position2;
                    // Queues the neighbour in the four parallel lists at the same index, so the
                    // lists stay aligned.
                    lista.Insert(position2, position);
                    weight.Insert(position2, wartosc);
                    listaTworca.Insert(position2, ile);
                    cost.Insert(position2, newCostTemp);

                    tablica[position.x, position.y] = true;
                }

                ile++;
                counter++;
            }
        }

        /// <summary>
        /// Follows parent indices back from meta and clears a 3 by 3 area around each cell: grid is
        /// unblocked, environment objects are removed, and type 1 ground becomes 0. The loop stops
        /// on reaching start, so start's own area is cleared only where its neighbours' areas
        /// overlap it.
        /// </summary>
        private void SciezkaWytyczenie(List<Vector2Int> lista, List<int> listaTworca, int id, Vector2Int start,
            Vector2Int meta)
        {
            var akt = meta;
            do
            {
                for (var x = -1; x < 2; x++)
                {
                    for (var y = -1; y < 2; y++)
                    {
                        int a = akt.x + x, b = akt.y + y;
                        if (IsOutOfRange(a, b))
                            continue;

                        grid[a, b] = false;
                        environmentTypes[a, b] = 0;
                        if (groundTypes[a, b] == 1)
                            groundTypes[a, b] = 0;
                    }
                }

                // id begins as the target's index in lista, so lista[listaTworca[id]] is the cell
                // the target was reached from.
                id = listaTworca[id];
                akt = lista[id];
            } while (akt != start);
        }

        private void Save()
        {
        }

        /// <summary>
        /// For each group, writes a line with the key and count, then one line of x and y per cell.
        /// The keys are environment type minus 1, as built by Convert.
        /// </summary>
        private void SaveEnvironment()
        {
            var list = Convert(environmentTypes);

            foreach (var per in list.Keys)
            {
                WriteArgs(per, list[per].Count);

                foreach (var i in list[per])
                    WriteArgs(i.x, i.y);
            }
        }

        private void SaveTerrain()
        {
            var result = new int[width * height];

            var smoothed = false;
            // A false from SmoothTerrain means it erased a 3 by 3 patch, which changes neighbour
            // masks already computed. The pass then stops and restarts from the first cell,
            // repeating until a full pass succeeds.
            while (!smoothed)
            {
                smoothed = true;
                for (var index1 = 0; index1 < width && smoothed; index1++)
                for (var index2 = 0; index2 < height && smoothed; index2++)
                    smoothed = SmoothTerrain(index1, index2, result);
            }

            FixWater(result);

            // Tile ids are written in x-major order, at index x * height + y, one per line.
            foreach (var i in result) Write(i);
        }

        /// <summary>
        /// Picks width * height / 24 random type 0 centres (682 on a 128 by 128 map) and turns
        /// every type 0 cell in each 3 by 3 area into type 2; type 1 cells stay as they are. The
        /// rejection loop needs some type 0 cell to remain.
        /// </summary>
        private void CreateDirt()
        {
            var iterator = (width * height) / 24;
            for (var index = 0; index < iterator; index++)
            {
                int x, y;
                do
                {
                    x = UnityEngine.Random.Range(0, width);
                    y = UnityEngine.Random.Range(0, height);
                } while (groundTypes[x, y] != 0);

                for (var index1 = -1; index1 < 2; index1++)
                for (var index2 = -1; index2 < 2; index2++)
                    if (IsOutOfRange(x + index1, y + index2) == false && groundTypes[x + index1, y + index2] == 0)
                        groundTypes[x + index1, y + index2] = 2;
            }
        }

        /// <summary>
        /// Builds a lake column by column from (startX, startY): width1 columns, from 5 to 14, each
        /// covering rows height1 to height2 - 1, painted with a 3 by 3 brush of type 1. Both bounds
        /// drift by -3 to 3 per column, and a column stays empty while height1 is at or above
        /// height2. For example, width1 12 gives a starting height2 of 1 to 4, from Range(1, 8 -
        /// 3).
        /// </summary>
        private void CreateLake(int startX, int startY)
        {
            var height1 = 0;
            var width1 = UnityEngine.Random.Range(Jezioro.minimalnyPoziomyRozmiar, Jezioro.maksymalnyPoziomyRozmiar);
            var height2 = UnityEngine.Random.Range(1, 8 - width1 / 4);

            for (var width2 = 0; width2 < width1; width2++)
            {
                for (var height3 = height1; height3 < height2; height3++)
                {
                    var x = width2 + startX;
                    var y = height3 + startY;
                    if (IsOutOfRange(x, y))
                        continue;

                    for (var index1 = -1; index1 < 2; index1++)
                    for (var index2 = -1; index2 < 2; index2++)
                        if (IsOutOfRange(x + index1, y + index2) == false)
                            groundTypes[x + index1, y + index2] = 1;
                }

                height1 += UnityEngine.Random.Range(-1, 2) * 2 + UnityEngine.Random.Range(-1, 2);
                height2 += UnityEngine.Random.Range(-1, 2) * 2 + UnityEngine.Random.Range(-1, 2);
            }
        }

        private static class Jezioro
        {
            public static int minimalnyPoziomyRozmiar = 5;
            public static int maksymalnyPoziomyRozmiar = 15;
            public static int rozmiarBloku = 16;
            public static int ilosc = 5;
        }

        private void CreateLakes()
        {
            const int size = 0;
            var blockSize = Jezioro.rozmiarBloku;
            for (var amount = 0; amount < Jezioro.ilosc; amount++)
            {
                // Picks the 16 by 16 block with the fewest type 1 cells and starts the lake at a
                // random cell inside it; ++x and ++y give the block's exclusive upper bounds.
                GetFreeSurface(blockSize, out var x, out var y, IsGroundOccupied, size);
                CreateLake(UnityEngine.Random.Range(x*blockSize, (++x)*blockSize), UnityEngine.Random.Range(y*blockSize, (++y)*blockSize));
            }
        }

        /// <summary>
        /// Walks from (x, y) until it leaves the map, alternating a step of wayOut along the exit
        /// axis (y when yIsExit) with a random step of 1 either way across it, and paints type 1 at
        /// each stop. On every second exit-axis step, the direction is reversed with even odds, so
        /// the walk still drifts toward the wayOut side.
        /// </summary>
        private void CreateRiver(int x, int y, int wayOut, bool yIsExit)
        {
            var lake = RandomBool();
            var use = false;
            int iterator, step;
            var last = 0;
            while (true)
            {
                iterator = UnityEngine.Random.Range(Rzeka.minimalnaDlugoscOdcinka, Rzeka.maksymalnaDlugoscOdcinka);

                if (lake)
                {
                    step = wayOut;
                    if (use && RandomBool())
                    {
                        iterator = UnityEngine.Random.Range(0, last - 1);
                        step *= -1;
                    }

                    if (yIsExit)
                        y += step;
                    else
                        x += step;
                    use = !use;
                    last = iterator;
                }
                else
                {
                    step = RandomSign();
                    if (yIsExit)
                        x += step;
                    else
                        y += step;
                }

                if (IsOutOfRange(x, y))
                    return;

                // a and b take only -1 and 0, so each stop paints a 2 by 2 block: the stop itself
                // and the cells at x - 1 and y - 1.
                for (var a = -1; a < 1; a++)
                for (var b = -1; b < 1; b++)
                    if (!IsOutOfRange(x + a, y + b))
                        groundTypes[x + a, y + b] = 1;

                lake = !lake;
            }
        }

        private static class Rzeka
        {
            public static int ilosc;
            public static int maksymalnaDlugoscOdcinka = 7;
            public static int minimalnaDlugoscOdcinka = 3;
        }

        private void CreateRivers()
        {
            int x, y, iterator = 0;
            while (iterator < Rzeka.ilosc)
            {
                // Keeps drawing random cells until one is type 1, so each river starts on lake
                // ground and at least one type 1 cell must exist.
                x = UnityEngine.Random.Range(0, width);
                y = UnityEngine.Random.Range(0, height);
                if (groundTypes[x, y] != 1)
                    continue;

                CreateRiver(x, y, RandomSign(), RandomBool());
                iterator++;
            }
        }

        private void Write(int id)
        {
            Write(id.ToString());
        }

        private void Write(string value)
        {
            stream.Write(value + '\n');
        }

        /// <summary>
        /// Each call writes one line of values joined by tabs, through Write, which appends '\n'.
        /// </summary>
        private void WriteArgs(params int[] args)
        {
            WriteArgs(Array.ConvertAll<int, string>(args, o => o.ToString()));
        }
        
        private void WriteArgs(params string[] args)
        {
            Write(String.Join("\t", args));
        }

        /// <summary>
        /// Works only on tiles 2 to 5 (atual 0 to 3) at interior cells, so neighbour indexes stay
        /// in range. Even values compare the y - 1 and y + 1 neighbours, and odd values compare the
        /// x - 1 and x + 1 neighbours; esq is 0 for the first and 1 for the second.
        /// </summary>
        private void FixWater(int[] result)
        {
            int[,] naprawa =
            {
                {5, 4},
                {4, 5},
                {4, 5},
                {1, 4}
            };
            for (var index1 = 1; index1 < width - 1; index1++)
            for (var index2 = 1; index2 < height - 1; index2++)
            {
                var atual = result[index1 * height + index2] - 2;

                if (atual < 0 || atual > 3)
                    continue;
                var plus = atual % 2;
                var esq = -1;
                for (var step = -plus; step <= plus; step += 1 + plus)
                {
                    for (int z = Mathf.Abs(step) - 1, index = z; index <= 1; index += 2)
                    {
                        esq++;
                        var oposto = result[(index1 + step) * height + index2 + index] - 2;

                        if (oposto < 0 || oposto > 3)
                            continue;

                        // When both tiles are in range and differ by 2, each gets an offset from
                        // naprawa. For example, atual 0 with oposto 2 at y - 1 (esq 0) adds
                        // naprawa[0, 0] = 5 to this tile and naprawa[2, 1] = 5 to the neighbour,
                        // turning 2 into 7 and 4 into 9.
                        var dist = atual - oposto;
                        if (Mathf.Abs(dist) == 2)
                        {
                            result[index1 * height + index2] += naprawa[atual, esq];
                            result[(index1 + step) * height + index2 + index] += naprawa[oposto, (esq + 1) % 2];
                            Debug.Log(index1 * 2 + "\t\t" + index2 * 2);
                            // break leaves only the inner loop, so an odd tile still checks its x
                            // + 1 neighbour after a match at x - 1; atual is not recomputed.
                            break;
                        }
                    }
                }
            }
        }

        public bool IsOutOfRange(int x, int y)
        {
            return x < 0 || x >= width || y < 0 || y >= height;
        }

        /// <summary>
        /// Type 0 cells become tile 0. For other types, a 9-bit mask gets bit (dx + 1) * 3 + (dy +
        /// 1) for each neighbour with the same type or off the map. The centre bit is therefore
        /// always set, and 0x1FF means the cell is fully surrounded.
        /// </summary>
        private bool SmoothTerrain(int x, int y, int[] array)
        {
            var originType = groundTypes[x, y];
            var plus = 0;
            if (originType == 0)
            {
                array[x * height + y] = plus;
                return true;
            }

            var fix = -1;
            var one = 0;
            for (int index1 = -1; index1 <= 1; index1++)
            for (int index2 = -1; index2 <= 1; index2++)
            {
                fix++;
                if (!IsOutOfRange(x + index1, y + index2) && originType != groundTypes[x + index1, y + index2])
                    continue;

                plus |= (1 << fix);
                one++;
            }

            var iserror = true;
            int setX;
            int setY;
            var setX1 = setX = setY = 0;
            // Starts above the largest possible count of 9, so the first fitting pattern is always
            // taken.
            var setY1 = 0x21;
            if (plus != 0x1FF)
            {
                // Among the patterns fully contained in the mask, keeps the one with the fewest
                // extra bits. On a tie, the first in row-then-column order wins, since only a
                // smaller count replaces it.
                var _combination = originType != 1 ? combination : combinationW;
                for (var index1 = 0; index1 < 4; index1++)
                for (var index2 = 0; index2 < _combination[index1].Length; index2++)
                    if ((_combination[index1][index2] & plus) == _combination[index1][index2])
                    {
                        var temp = NumberOfSetBits(_combination[index1][index2] ^ plus);
                        if (temp < setY1)
                        {
                            setY1 = temp;
                            setX = index1;
                            setY = index2;
                            iserror = false;
                        }
                    }

                // If no pattern fits, or a type 1 cell best matches column 0, the 3 by 3 area
                // becomes type 0 (for type 1, grid is also unblocked), and false tells SaveTerrain
                // to restart.
                if (iserror || setY == 0 && originType == 1)
                {
                    for (var x2 = -1; x2 <= 1; x2++)
                    for (var y2 = -1; y2 <= 1; y2++)
                    {
                        if (IsOutOfRange(x + x2, y + y2)) continue;
                        if (originType == 1)
                            grid[x + x2, y + y2] = false;
                        groundTypes[x + x2, y + y2] = 0;
                    }

                    return false;
                }
            }

            // The tile id is base + setX + 4 * setY, minus 3 when setY is not 0. For example, type
            // 2 with setX 1 and setY 2 gives 14 + 1 + 8 - 3 = 20. A fully surrounded cell keeps
            // setX and setY at 0 and gets the base, 1 or 14.
            plus = originType * terrainAddition[originType] + setX + setY * 4 - (setY == 0 ? 0 : 3);
            // Ids of 23 or more fall back to the base: type 2 with setY 3 and setX 0 gives 14 + 12
            // - 3 = 23, so it becomes 14.
            if (plus >= 23) plus = originType * terrainAddition[originType];

            array[x * height + y] = plus;

            return true;
        }

        /// <summary>
        /// Counts set bits by summing in pairs, then nibbles, then bytes; the multiply gathers the
        /// byte sums into the top byte. For example, 0b1011 gives 3.
        /// </summary>
        private int NumberOfSetBits(int i)
        {
            i = i - ((i >> 1) & 0x55555555);
            i = (i & 0x33333333) + ((i >> 2) & 0x33333333);
            return (((i + (i >> 4)) & 0x0F0F0F0F) * 0x01010101) >> 24;
        }

        /// <summary>
        /// Picks the 8 by 8 block with the least blocked area, where each cell with a blocked 5 by
        /// 5 window weighs 81. It then retries until the spawn's own 5 by 5 window is clear.
        /// </summary>
        private void SetPlayerPosition()
        {
            int blockX, blockY;
            const int size = 4;
            const int blockSize = 8;
            GetFreeSurface(blockSize, out blockX, out blockY, IsEnvironmentOccupied, size);
            do
            {
                playerPositionX = UnityEngine.Random.Range(blockX * blockSize, (blockX + 1) * blockSize);
                playerPositionY = UnityEngine.Random.Range(blockY * blockSize, (blockY + 1) * blockSize);
            } while (IsEnvironmentOccupied(playerPositionX, playerPositionY, size).ToBool());
        }
    }
}
