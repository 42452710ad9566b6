// Scenes 1 (BodyShapeEditor) and 2 (CreatureEditor): the body on the right half of the screen, the
// controls on the left half.
using System.Collections.Generic;
using Script.CreatureEditor;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static class EditorScenes
    {
        /// <summary>
        /// Camera at (-4, 0, -10), orthographic size 5: 108 pixels a world unit, screen (sx, sy) is world
        /// (-4 + (sx - 960) / 108, (sy - 540) / 108). The body stands at world x 0 (screen 1392), bone i
        /// at world y -2 + 0.5 i (screen y 324 + 54 i), the head above at y 2.5 (screen 810); its right
        /// surface is at world x = 1.5 times the bone's width (screen 1554 unscaled), its front at z -1.5
        /// times it. bodyBounds is (-2.25, 2.25) (screen y 297..783). A part dropped anywhere on the right
        /// half at a body height sticks to the right surface (a leg at screen (1522, 378) lands on bone 1);
        /// an eye dropped inside the body's front (screen x 1230..1554) sits on the front.
        /// </summary>
        public static readonly Vector3 CameraPosition = new Vector3(-4, 0, -10);
        public const float CameraSize = 5f;
        public static readonly Vector2 BodyBounds = new Vector2(-2.25f, 2.25f);

        /// <summary>
        /// Body (MeshRenderer "Cialo") / Skeleton / Bone0..Bone8, then Head (child 9, its child 0 the
        /// mouth anchor). Each bone carries two thin 3D boxes that scale with it: "Side" at its right
        /// edge (what a ray from x = 0 rightward hits) and "Front" facing the camera (what a ray from
        /// z = -10 forward hits, for eyes).
        /// </summary>
        static Transform Body(Material cialo, out Renderer renderer, out Transform[] bones)
        {
            var body = Obj("Body");
            renderer = Renderer(body, cialo);
            var skeleton = Obj("Skeleton", body);
            bones = new Transform[Engine.bonesInSkieleton];
            for (int i = 0; i < bones.Length; i++)
            {
                var bone = Obj("Bone" + i, skeleton, new Vector3(0, -2 + 0.5f * i));
                Box3D(Obj("Side", bone, new Vector3(1.5f, 0, 0)), new Vector3(0.1f, 0.5f, 3));
                Box3D(Obj("Front", bone, new Vector3(0, 0, -1.5f)), new Vector3(3, 0.5f, 0.1f));
                bones[i] = bone.transform;
            }
            var head = Obj("Head", skeleton, new Vector3(0, 2.5f));
            Obj("MouthAnchor", head, new Vector3(0, 0.3f));
            return body.transform;
        }

        public static void BodyShapeEditor()
        {
            IgnoreLayers();
            Music();
            Camera(CameraPosition, CameraSize);
            Body(Material("Cialo"), out _, out var bones);

            var canvas = Canvas();
            var sliders = Ui("Sliders", canvas, 300, 540);
            var slider = Image("Slider", null, 0, 0).gameObject;
            slider.AddComponent<MySlider>();
            var foodType = Ui("FoodType", canvas, 300, 150);
            Text("Meat", foodType, 200, 150, "Meat");
            Text("Plant", foodType, 400, 150, "Plant");
            var selection = Image("Selection", foodType, 200, 150);
            Text("Restore", canvas, 650, 150, "Restore");
            Text("Apply", canvas, 850, 150, "Apply");

            var controller = Obj("BodyShape").AddComponent<BodyShapeController>();
            // A grey ramp across the starting texture, 512 x Info.textureHeight as the controller needs.
            controller.beginningTexture = Texture(512, Info.textureHeight, (x, y) => (byte)(64 + x / 4), "Beginning");
            controller.selectionOfFoodType = selection.transform;
            controller.skeleton = bones;
            controller.slidersParent = sliders.transform;
            controller.sliderPrefab = Asset(slider);
        }

        /// <summary>Icon categories of the improvement window, in order; the icons are named by catalogue key.</summary>
        public static readonly (string category, string[] keys)[] Categories =
        {
            ("Legs", Prefabs.Legs),
            ("Arms", new[] { "Hand", "Tail", "Claw", "Shooting" }),
            ("Eyes", Prefabs.Eyes),
            ("Abilities", new[] { "Sonar", "Wing", "Cobweb", "Antidote", "Camouflage", "AirBomb" }),
        };

        /// <summary>
        /// Icons of a category sit in a row at screen y 700, x = 100 + 140 i (Normal at (100, 700),
        /// Digging (240, 700) ...). Pressing an icon chooses it and creates the part (EditorController
        /// ChooseImprovement + CreateImprovement); dragging on to the body's right half places it.
        /// Colour swatches, textures and the ability slots are called by name (call Editor ...).
        /// </summary>
        public static void CreatureEditor()
        {
            IgnoreLayers();
            Music();
            Prefabs.Models();
            Camera(CameraPosition, CameraSize);
            var body = Body(Material("Cialo"), out var renderer, out _);
            var container = Obj("Improvements");

            var canvas = Canvas();
            var editor = Obj("Editor").AddComponent<EditorController>();
            var improvementWindow = Ui("Improvement", canvas, 480, 700);
            foreach (var (category, keys) in Categories)
            {
                var parent = Ui(category, improvementWindow, 480, 700);
                for (int i = 0; i < keys.Length; i++)
                {
                    var icon = Image(keys[i], parent, 100 + 140 * i, 700).gameObject;
                    Buttons.OnPress(icon, () => { editor.ChooseImprovement(icon.transform); editor.CreateImprovement(); });
                }
                if (category != Categories[0].category) parent.SetActive(false);
            }
            var appearanceWindow = Ui("Appearance", canvas, 480, 700);
            var colors = Ui("Colors", appearanceWindow, 480, 700);
            var swatches = new[] { ("White", Color.white), ("Black", Color.black), ("Red", Color.red), ("Green", Color.green), ("Blue", Color.blue), ("Yellow", Color.yellow) };
            for (int i = 0; i < swatches.Length; i++)
                Image(swatches[i].Item1, colors, 100 + 140 * i, 700).color = swatches[i].Item2;
            var textures = Inactive(Ui("Textures", appearanceWindow, 480, 700));
            Text("Stripes", textures, 100, 700, "0");
            Text("Checks", textures, 240, 700, "1");

            editor.body = body;
            editor.renderer = renderer;
            editor.categoryText = Text("Category", canvas, 480, 850);
            editor.windowText = Text("Window", canvas, 480, 950);
            var slots = Ui("Abilities", canvas, 480, 300);
            editor.abilityImages = new Image[Engine.amountOfAbilities];
            for (int i = 0; i < editor.abilityImages.Length; i++)
                editor.abilityImages[i] = Image("Slot" + i, slots, 100 + 140 * i, 300);
            editor.passiveAbilityImage = Image("Passive", slots, 700, 300);
            editor.appearanceParent = appearanceWindow.transform;
            editor.appearanceWindow = appearanceWindow;
            editor.colorContainers = new[] { Image("Color0", canvas, 100, 500), Image("Color1", canvas, 240, 500) };
            editor.improvementChoiceEffect = Image("Choice", canvas, -10, -10).transform;
            editor.improvementContainer = container.transform;
            var icons = new List<Sprite>();
            foreach (var info in EditorImprovement.Get().Values)
                if (info.spriteName != null) icons.Add(Sprite(info.spriteName));
            editor.improvementIcons = icons.ToArray();
            editor.improvementParent = improvementWindow.transform;
            editor.improvementWindow = improvementWindow;
            var uiInfo = Ui("ImprovementInfo", canvas, 480, 560);
            editor.uiImprovementInfo = uiInfo;
            editor.improvementName = Text("Name", uiInfo, 400, 560);
            editor.improvementCost = Text("Cost", uiInfo, 600, 560);
            var upgrade = Inactive(Ui("Upgrade", canvas, 480, 540));
            editor.upgradeObject = upgrade;
            editor.upgradeCostText = Text("Cost", upgrade, 400, 540);
            editor.upgradeDescriptionText = Text("Description", upgrade, 600, 540);
            Text("Upgrade", upgrade, 480, 440, "Upgrade");
            editor.pointsAmountText = Text("Points", canvas, 100, 1000);
            var communique = Text("Communique", canvas, 960, 1000);
            editor.communique = communique;
            editor.communiqueGroup = communique.gameObject.AddComponent<CanvasGroup>();
            editor.communiqueGroup.alpha = 0;
            Text("Finish", canvas, 850, 100, "Finish");
            // Grey patterns that RecolorTexture blends the two colours by (white = colour 0).
            editor.textures = new[]
            {
                Texture(512, Info.textureHeight, (x, y) => (byte)(y / 16 % 2 * 255), "Stripes"),
                Texture(512, Info.textureHeight, (x, y) => (byte)((x / 32 + y / 32) % 2 * 255), "Checks"),
            };
            editor.bodyBounds = BodyBounds;
        }
    }
}
