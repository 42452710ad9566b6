// Scene 0, Menu: MainMenu with its windows, the egg "Jajo", the saved creatures' walking area.
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// SetUp builds the menu scene in three steps: it creates the camera, walls, egg and every
    /// canvas window, then assigns them to MainMenu's fields, then connects the shop's purchase
    /// callbacks to RemoveAds.
    /// </summary>
    public static class MenuScene
    {
        /// <summary>
        /// Camera at (-1, 2.5, -10), orthographic size 7.5: 72 pixels a world unit, so screen (sx, sy) is
        /// world (-1 + (sx - 960) / 72, 2.5 + (sy - 540) / 72). The saved creatures walk in x -10..8,
        /// y -3..8 (MainMenu.LoadCreature), walled in by 2D boxes that their rays see; a creature at
        /// world (x, y) is clicked at screen (960 + (x + 1) * 72, 540 + (y - 2.5) * 72).
        /// </summary>
        public static readonly Vector3 CameraPosition = new Vector3(-1, 2.5f, -10);
        /// <summary>
        /// A size of 7.5 makes the view 15 world units tall, and that is where the summary's 72
        /// pixels a unit comes from.
        /// </summary>
        public const float CameraSize = 7.5f;

        /// <summary>The egg at world (11.5, -4): clicked at screen (1860, 72).</summary>
        public static readonly Vector3 EggPosition = new Vector3(11.5f, -4, 0);
        /// <summary>
        /// This value is EggPosition put through the summary's formula: 960 + (11.5 + 1) * 72 =
        /// 1860 and 540 + (-4 - 2.5) * 72 = 72. Change both together.
        /// </summary>
        public static readonly Vector2 EggScreenPoint = new Vector2(1860, 72);

        public static void SetUp()
        {
            IgnoreLayers();
            Music();
            Prefabs.Models();
            var prefabs = Prefabs.Get();
            var camera = Camera(CameraPosition, CameraSize);

            // Walls round the creatures' area (layer 0, which Enemy's rays turn from).
            var walls = Obj("Walls");
            // Each wall is 1 unit thick. Together they enclose x -12..10 and y -5..10, a margin of
            // at least two units around the walking area of x -10..8 and y -3..8.
            foreach (var (position, size) in new[] {
                (new Vector3(-12.5f, 2.5f), new Vector2(1, 17)), (new Vector3(10.5f, 2.5f), new Vector2(1, 17)),
                (new Vector3(-1, -5.5f), new Vector2(24, 1)), (new Vector3(-1, 10.5f), new Vector2(24, 1)) })
                Box2D(Obj("Wall", walls, position), size);

            var egg = Obj("Jajo", (Transform)null, EggPosition);
            // The 3D box matches the 1.6-unit sprite and is 2 units tall.
            Box3D(egg, new Vector3(1.6f, 2, 1.6f));
            SpriteRenderer(egg, 1.6f);
            // The egg has only the "birth" clip, so it is also the Animation's default clip, and
            // it does not play automatically.
            var eggAnimation = Animation(egg, ("birth", 2));

            var canvas = Canvas();
            var main = Ui("Main", canvas, 960, 540);
            // The single 1-second "hide" clip belongs to the Main window, which MainMenu drives
            // through controllerAnimation.
            var controllerAnimation = Animation(main, ("hide", 1));
            Text("Title", main, 960, 900, "Creature");
            var remove = Image("Remove", main, 120, 120);
            Text("Text", remove.gameObject, 120, 120, "Remove");
            var top = Ui("Top", main, 960, 1010);
            Text("Quit", top, 1850, 1010, "Quit");
            Text("Help", top, 1700, 1010, "Help");
            Text("Credits", top, 1550, 1010, "Credits");
            Text("Options", top, 1400, 1010, "Options");
            var shop = Image("Shop", top, 1250, 1010);
            Image("Icon", shop.gameObject, 1250, 1010);
            // The game, delete, loading, options and credits windows start inactive, so only Main
            // is visible after set-up.
            var windowGame = Inactive(Ui("Game", canvas, 960, 540));
            Text("Text", windowGame, 960, 540, "New game");
            var windowDelete = Inactive(Ui("Delete", canvas, 960, 540));
            Text("Yes", windowDelete, 860, 200, "Delete");
            Text("No", windowDelete, 1060, 200, "Cancel");
            var windowLoading = Inactive(Ui("Loading", canvas, 960, 540));
            Text("Text", windowLoading, 960, 540, "Loading...");
            // Communique and Thanks are not assigned to any MainMenu field here. They exist only
            // as named, inactive objects under the canvas.
            Text("Text", Inactive(Ui("Communique", canvas, 960, 540)), 960, 540);
            Text("Text", Inactive(Ui("Thanks", canvas, 960, 540)), 960, 540, "Thank you!");
            var options = Inactive(Ui("Options", canvas, 960, 540));
            Text("Touch", options, 760, 540, "Walk to the touch");
            Text("Joystick", options, 1160, 540, "Joystick");
            var credits = Inactive(Ui("Credits", canvas, 960, 540));
            // The scrollbar sits at the right edge of the credits window, beside the credit text
            // it is passed along with.
            var scrollbar = Ui("Scrollbar", credits, 1800, 540).AddComponent<Scrollbar>();
            var creditText = Text("Text", credits, 960, 450, "Made by the creature team").transform;

            var menu = Obj("MainMenu").AddComponent<MainMenu>();
            menu.windowMain = main;
            menu.windowGame = windowGame;
            menu.windowDelete = windowDelete;
            menu.windowLoading = windowLoading;
            // The activity list starts empty.
            menu.activity = new System.Collections.Generic.List<GameObject>();
            menu.cameraTransform = camera.transform;
            menu.canvas = canvas.transform;
            menu.controllerAnimation = controllerAnimation;
            menu.eggAnimation = eggAnimation;
            menu.creatureCollider = prefabs.creatureCollider;
            menu.developerAd = prefabs.developerAd;
            menu.emptyCreature = prefabs.emptyCreature;
            menu.plug = prefabs.plug;
            menu.scrollbar = scrollbar;
            menu.creditText = creditText;
            menu.shopIcon = shop;
            menu.colorSelect = new Color(0.8f, 0.2f, 0.2f);

            // The shop's buy button answers through RemoveAds.
            var removeAds = shop.gameObject.AddComponent<RemoveAds>();
            removeAds.menu = menu;
            // IAPButton reports purchase results through these two callbacks. This is the only
            // place the shop is connected to RemoveAds, so leaving out either assignment leaves
            // that result unhandled.
            var store = shop.gameObject.AddComponent<IAPButton>();
            store.onPurchaseComplete = removeAds.OnComplete;
            store.onPurchaseFailed = removeAds.OnFailure;
        }
    }
}
