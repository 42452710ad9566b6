using System;
using System.IO;
using System.Linq;
using Script.Map;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The map generator and the public calls that nothing in the game makes.</summary>
    public class ToolTests : EngineTest
    {
        static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            StandInEngine.MarkAsset(go);
            return go;
        }

        /// <summary>
        /// Parses one tab-separated line of integers.
        /// </summary>
        static int[] Values(string line) => line.Split('\t').Select(int.Parse).ToArray();

        /// <summary>
        /// GetField returns null for an unknown name, so a wrong field name ends in a
        /// NullReferenceException.
        /// </summary>
        static void Set(MapGenerator generator, string field, object value) => typeof(MapGenerator)
            .GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(generator, value);

        static MapGenerator Generator()
        {
            var go = new GameObject("Tool");
            go.SetActive(false); // no Awake: the grids are set here
            var generator = go.AddComponent<MapGenerator>();
            // 32 × 32 matches the grids the tests hand in.
            generator.width = generator.height = 32;
            return generator;
        }

        [Fact]
        public void MapGeneratorWritesSixMapsPerLandThatMapCreatorBuilds()
        {
            // The generator writes paths relative to the working directory, so the old one is kept
            // and restored in finally.
            string old = Directory.GetCurrentDirectory(), folder = Path.Combine(saveFolder, "tool");
            Directory.CreateDirectory(folder);
            try
            {
                Directory.SetCurrentDirectory(folder);
                var creator = new GameObject("Map").AddComponent<MapCreator>();
                creator.lands = new[] { new Land { Name = "Desert", food = new[] { Prefab("Tree"), Prefab("Bush") }, environment = new[] { Prefab("Stone") } } };
                creator.mountain = Prefab("Mountain");
                creator.water = Prefab("Water");
                var tool = Prefab("Tool");
                var generator = tool.AddComponent<MapGenerator>();
                generator.mapCreator = creator;
                generator.width = generator.height = 32;
                Object.Instantiate(tool); // its Awake writes the maps
                // Six maps per land, numbered 10 to 15.
                for (int file = 10; file < 16; file++)
                    Assert.True(File.Exists($"Assets/Resources/Maps/Desert/{file}.txt"));

                string text = File.ReadAllText("Assets/Resources/Maps/Desert/12.txt");
                var lines = text.Split('\n', StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(new[] { 32, 32 }, Values(lines[1]));
                var terrain = lines.Skip(2).Take(32 * 32).Select(int.Parse).ToArray();
                // Every terrain value lies between 0 and 22.
                Assert.All(terrain, t => Assert.InRange(t, 0, 22));
                var counts = new int[4];
                var cells = new System.Collections.Generic.List<(int x, int y, int id)>();
                for (int i = 2 + 32 * 32; i < lines.Length;)
                {
                    var header = Values(lines[i++]);
                    // Header[0] is the object type from 0 to 3; the id stored in the environment
                    // grid is that type + 1.
                    counts[header[0]] = header[1];
                    for (int n = 0; n < header[1]; n++, i++) cells.Add((Values(lines[i])[0], Values(lines[i])[1], header[0] + 1));
                }
                Assert.All(counts, c => Assert.True(c > 0)); // mountains, two foods, a decoration
                // The two food types add up to 60, the same count as in
                // FruitTreesLeaveANearlyFullBlockOut.
                Assert.Equal(60, counts[1] + counts[2]);

                // Land 0 is Desert, the only land given.
                MapCreator.landId = 0;
                Library.player = Prefab("Player").AddComponent<Player>(); // Beginning places it
                creator.Beginning(text);
                Assert.Equal(32, Map.width);
                Assert.All(cells, c => Assert.Equal(c.id, Map.environment[c.x, c.y]));
                Assert.Equal(counts[0], creator.transform.Find("Mountains").childCount);
                Assert.Equal(counts[1] + counts[2], creator.transform.Find("Food").childCount);
                Assert.Equal(counts[3], creator.transform.Find("Environment").childCount);
                // Each terrain value from 1 to 13 gets one Water child.
                Assert.Equal(terrain.Count(t => t >= 1 && t < 14), creator.transform.Find("Water").childCount);
            }
            finally
            {
                Directory.SetCurrentDirectory(old);
            }
        }

        [Fact]
        public void ACarvedPathReachesItsGoalThroughWaterAndObstacles()
        {
            var generator = Generator();
            var grid = new bool[32, 32];
            var ground = new int[32, 32];
            for (int y = 0; y < 32; y++)
            {
                // Column 16 is blocked and marked as water from top to bottom.
                grid[16, y] = true; // a river across the map
                ground[16, y] = 1;
            }
            grid[28, 16] = true; // the goal itself is taken
            Set(generator, "grid", grid);
            Set(generator, "groundTypes", ground);
            Set(generator, "environmentTypes", new int[32, 32]);
            Vector2Int start = new Vector2Int(4, 16), goal = new Vector2Int(28, 16);
            // With true the path fails; with false it succeeds, and after that true succeeds too,
            // so the false call changed the grids.
            Assert.False(generator.FindPath(start, goal, true));
            Assert.True(generator.FindPath(start, goal, false));
            Assert.True(generator.FindPath(start, goal, true));
            Assert.Contains(Enumerable.Range(0, 32), y => ground[16, y] == 0); // the river is crossed
        }

        [Fact]
        public void FruitTreesLeaveANearlyFullBlockOut()
        {
            var generator = Generator();
            var grid = new bool[32, 32];
            // i / 16 runs 0 to 14, so 230 cells fill columns 0–13 and six cells of column 14,
            // about 90% of 256.
            for (int i = 0; i < 230; i++) grid[i / 16, i % 16] = true; // 90% of the first 16 x 16 block
            var environment = new int[32, 32];
            Set(generator, "grid", grid);
            Set(generator, "environmentTypes", environment);
            Set(generator, "land", new Land { food = new[] { Prefab("Tree") } });
            typeof(MapGenerator).GetMethod("CreateFruitTrees", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(generator, null);
            // Index i maps to environment[i / 32, i % 32]; id 2 is the first food, the only one
            // given here.
            var trees = Enumerable.Range(0, 32 * 32).Where(i => environment[i / 32, i % 32] == 2).ToArray();
            Assert.Equal(60, trees.Length);
            // No tree lands where x < 16 and y < 16.
            Assert.DoesNotContain(trees, i => i / 32 < 16 && i % 32 < 16);
        }

        [Fact]
        public void TheGameScenePlaysTheGeneratedMapAndItsHealthBarPulses()
        {
            PlayNewCreature(false);
            // Mission 1 plays the first map of the Swamp; the player starts on its player cell.
            var lines = File.ReadAllLines("Assets/Resources/Maps/Swamp/10.txt");
            int[] start = Values(lines[0]), size = Values(lines[1]);
            Assert.Equal((size[0], size[1]), (Map.width, Map.height));
            // The start cell is moved to the nearest empty terrain point; the player must be there
            // to two decimals.
            Vector3 expected = Map.FindNearlestEmptyPoint(Map.GetPosition(start[0], start[1]), GridType.Terrain);
            Assert.Equal(0, Vector3.Distance(expected, Library.player.GetPosition()), 2);

            // UI.Begin's pulse ends at scale 1; a drop of health starts one, a second drop restarts it.
            var health = Find("Canvas/UI/Health").transform;
            Do("frames 12");
            Assert.Equal(Vector3.one, health.localScale);
            Do("call Player SetHealth -10");
            // A drop sets the scale to 2, and it falls by 0.1 each frame: six frames give 1.4.
            Assert.Equal(2f, health.localScale.x, 3);
            Do("frames 6");
            Assert.Equal(1.4f, health.localScale.x, 3);
            Do("call Player SetHealth -10", "frames 1");
            // A second drop restarts the pulse at 2, so one frame later it is 1.9, and eight more
            // give 1.1.
            Assert.Equal(1.9f, health.localScale.x, 3);
            Do("frames 8");
            Assert.Equal(1.1f, health.localScale.x, 3);
            // A drop in the pulse's last frame restarts it too; then it ends.
            Do("call Player SetHealth -10", "frames 1");
            Assert.Equal(1.9f, health.localScale.x, 3);
            // After three drops of 10 the bar is filled to 0.7.
            Assert.Equal(0.7f, Library.ui.healthBar.fillAmount, 3);
            Do("frames 9");
            // Nine frames from 1.9 bring the scale back to 1, where the pulse ends.
            Assert.Equal(Vector3.one, health.localScale);
            AssertNoErrors();
        }

        [Fact]
        public void AMenuIsMadeOnceAndHidesTheAdAndTopButtonsEveryFrame()
        {
            StartGame();
            Do("frames 1");
            var quit = Find("Canvas/Main/Top/Quit");
            Assert.NotNull(GameObject.Find("Canvas/Main/DeveloperAd(Clone)"));
            // Two CreateInstance calls still leave one AMenu, and its line is printed once.
            Do("call AMenu.CreateInstance", "call AMenu.CreateInstance", "frames 1");
            Assert.Single(Object.FindObjectsOfType<AMenu>());
            Assert.Single(printed, line => line == "AMenu - CreateInstance - adsctr = 1048044");
            foreach (string path in new[] { "DeveloperAd(Clone)", "Top/Quit", "Top/Help", "Top/Credits", "Top/Shop" })
                Assert.Null(GameObject.Find("Canvas/Main/" + path));
            Assert.NotNull(GameObject.Find("Canvas/Main/Top/Options"));
            // Quit is switched back on by hand; one frame later it is hidden again.
            quit.SetActive(true);
            Do("frames 1");
            Assert.False(quit.activeSelf);
            // It outlives a scene load and hides the new Menu's buttons too.
            StandInEngine.LoadScene((int)SceneName.Menu);
            Do("frames 1");
            Assert.Single(Object.FindObjectsOfType<AMenu>());
            Assert.Null(GameObject.Find("Canvas/Main/Top/Help"));
        }

        [Fact]
        public void EditorInfoGivesTheDeepestFirstChildOrItself()
        {
            var info = new GameObject("Info").AddComponent<EditorInfo>();
            var first = new GameObject("First").transform;
            first.SetParent(info.transform);
            new GameObject("Deepest").transform.SetParent(first);
            var leaf = new GameObject("Leaf").AddComponent<EditorInfo>();
            leaf.transform.SetParent(info.transform);
            // Do prints each call's returned value. Info's first child chain ends at Deepest,
            // while Leaf has no children and returns itself.
            Do("call Info GetParentObject", "call Info/Leaf GetParentObject");
            Assert.Contains("= Transform on Info/First/Deepest", printed);
            Assert.Contains("= Transform on Info/Leaf", printed);
        }
    }
}
