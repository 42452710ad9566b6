// Scene 3, Game: Initializer and what it wires (Controller, Player, UI, MapCreator with its lands,
// enemies, maps), MushroomController, the HUD.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Script.Map;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static class GameScene
    {
        /// <summary>Land names, by MapCreator.landId; MapGenerator gives "Desert" fewer lakes.</summary>
        public static readonly string[] LandNames = { "Forest", "Desert", "Swamp", "Steppe", "Jungle" };

        /// <summary>The land table of Initializer: mission m plays on land LandTable[m / 8].</summary>
        static readonly int[] LandTable = { 2, 4, 0, 3, 1, 2, 4, 0, 3, 1 };

        public const string MapFolder = "Assets/Resources/Maps";

        /// <summary>
        /// The camera (orthographic size 12: 45 pixels a world unit) follows the player (Player.LateUpdate),
        /// so the player is at the screen centre (960, 540); control type 0 walks toward the pressed point,
        /// e.g. hold 1400 540 30 walks right for a second.
        /// </summary>
        public static void SetUp()
        {
            IgnoreLayers();
            Music();
            Prefabs.Models();
            var prefabs = Prefabs.Get();
            Camera(new Vector3(0, 0, -10), 12);

            var mapCreator = Obj("Map").AddComponent<MapCreator>();
            mapCreator.lands = Lands();
            mapCreator.mountain = Obstacle("Mountain", 0, 6);
            var water = Obj("Water", (Transform)null, default, 4);
            Box2D(water, new Vector2(2, 2));
            mapCreator.water = Asset(water);

            var canvas = Canvas();
            var ui = Ui("UI", canvas, 960, 540).AddComponent<UI>();
            ui.healthBar = Image("Health", ui.gameObject, 300, 1030);
            ui.staminaBar = Image("Stamina", ui.gameObject, 300, 990);
            ui.abilityButtons = new GameObject[Engine.amountOfAbilities];
            for (int i = 0; i < ui.abilityButtons.Length; i++)
                ui.abilityButtons[i] = Image("Ability" + i, ui.gameObject, 1400 + 140 * i, 100).gameObject;
            ui.animationController = ui.gameObject.AddComponent<AnimationController>();

            var controller = Obj("Controller").AddComponent<Controller>();
            controller.enemySound = prefabs.enemySound;
            controller.pauseIcon = Text("Pause", canvas, 1850, 1030, "||").gameObject;
            controller.menu = Inactive(Ui("Menu", canvas, 960, 540));
            Text("Resume", controller.menu, 960, 700, "Resume");
            Text("Restart", controller.menu, 960, 540, "Restart");
            Text("Editor", controller.menu, 960, 380, "Editor");
            Text("Quit", controller.menu, 960, 220, "Quit");
            controller.gameOver = Inactive(Ui("GameOver", canvas, 960, 540));
            Text("Text", controller.gameOver, 960, 700);
            Text("Revive", controller.gameOver, 960, 400, "Revive");
            Text("Restart", controller.gameOver, 960, 250, "Restart");
            controller.loadingText = Inactive(Text("Loading", canvas, 960, 540, "Loading...").gameObject);

            Obj("Mushrooms").AddComponent<MushroomController>();

            var player = Prefabs.Creature<Player>("Player", prefabs.cialo);
            var ring = Obj("CreatureController", player.gameObject, default, 12);
            Circle(ring, 40);
            player.creatureController = ring.AddComponent<CreatureController>();
            player.creatureController.transform = ring.transform;

            if (!Library.plug)
                Obj("Plug").AddComponent<Plug>().banner = prefabs.banner;

            var stageInfo = Ui("StageInfo", canvas, 960, 700);
            var initializer = Obj("Initializer").AddComponent<Initializer>();
            initializer.controller = controller;
            initializer.mapCreator = mapCreator;
            initializer.player = player;
            initializer.ui = ui;
            initializer.meatEnemies = prefabs.meatEnemies;
            initializer.plantEnemies = prefabs.plantEnemies;
            initializer.textMaps = Maps(mapCreator);
            initializer.stageInfoAnimation = Animation(stageInfo, ("stage", 2));
            initializer.stageInfoText = Text("Text", stageInfo, 960, 700);
            initializer.canvas = canvas.transform;
        }

        /// <summary>Five lands, each with two fruit trees (obstacles on layer 15) and two decorations.</summary>
        static Land[] Lands()
        {
            var lands = new Land[LandNames.Length];
            for (int i = 0; i < lands.Length; i++)
            {
                string name = LandNames[i];
                lands[i] = new Land
                {
                    Name = name,
                    food = new[] { Obstacle(name + "Tree", 15, 1.5f), Obstacle(name + "Bush", 15, 1) },
                    environment = new[] { Decoration(name + "Stone"), Decoration(name + "Flower") },
                };
            }
            return lands;
        }

        static GameObject Obstacle(string name, int layer, float size)
        {
            var go = Obj(name, (Transform)null, default, layer);
            Box2D(go, new Vector2(size, size));
            SpriteRenderer(Obj("Mesh", go), size);
            return Asset(go);
        }

        static GameObject Decoration(string name)
        {
            var go = Obj(name);
            SpriteRenderer(go, 0.8f);
            return Asset(go);
        }

        static string MapPath(string land, int file) => $"{MapFolder}/{land}/{file}.txt";

        /// <summary>
        /// One map a mission: mission m plays on land LandTable[m / 8], and the missions of a land take
        /// its files 10..15 in turn. The files are what MapGenerator writes (relative to the working
        /// folder); when one is missing a MapGenerator makes them all first.
        /// </summary>
        public static TextAsset[] Maps(MapCreator mapCreator)
        {
            bool missing = false;
            foreach (var land in mapCreator.lands)
                for (int file = 10; file < 16; file++)
                    missing |= !File.Exists(MapPath(land.Name, file));
            if (missing) Generate(mapCreator);

            var cache = new Dictionary<string, TextAsset>();
            var used = new int[mapCreator.lands.Length];
            var maps = new TextAsset[Engine.amountOfLevels];
            for (int mission = 0; mission < maps.Length; mission++)
            {
                int land = LandTable[mission / Engine.mapPerLand];
                string path = MapPath(mapCreator.lands[land].Name, 10 + used[land]++ % 6);
                if (!cache.TryGetValue(path, out var map))
                    cache[path] = map = new TextAsset(File.ReadAllText(path)) { name = path };
                maps[mission] = map;
            }
            return maps;
        }

        /// <summary>Runs MapGenerator (its work is all in Awake) on the scene's lands.</summary>
        public static void Generate(MapCreator mapCreator)
        {
            StandInEngine.Print("Generating maps in " + Path.GetFullPath(MapFolder));
            var go = Obj("MapGenerator");
            StandInEngine.MarkAsset(go); // a tool, not part of the scene: no messages of its own
            var generator = go.AddComponent<MapGenerator>();
            generator.mapCreator = mapCreator;
            try
            {
                typeof(MapGenerator).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(generator, null);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
            finally
            {
                Object.Destroy(go);
            }
        }
    }
}
