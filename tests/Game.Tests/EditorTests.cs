/*
 * Drives the creature editor through host commands and checks what it shows, charges and saves:
 * body-shape sliders and food type, part placement with mirroring, moves and refunds, the active
 * and passive ability slots with upgrades, colours and textures, and the saved creature reopened
 * from the Menu. OpenEditor starts a new game and applies the default body shape, after which drag
 * commands move parts between the palette and the body. Results are read from UI texts, the
 * Improvements children, Progress and PlayerPrefs keys.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class EditorTests : EngineTest
    {
        static void OpenEditor()
        {
            StartGame();
            Do("frames 70", "call BodyShape ApplyChanges", "frames 2");
        }

        static string Text(string path) => Find(path).GetComponent<Text>().text;
        static Transform Part(int i) => Find("Improvements").transform.GetChild(i);
        static string Said => Text("Canvas/Communique");
        const string next = "call Editor ChangeCategory true";
        static int Parts => Find("Improvements").transform.childCount;
        /// <summary>
        /// Gives the name of the slot's sprite, or null when the slot has none.
        /// </summary>
        static string Icon(string slot) => Find("Canvas/Abilities/" + slot).GetComponent<Image>().sprite?.name;
        static void Near(float expected, float actual) => Assert.Equal(expected, actual, 2);
        /// <summary>
        /// The same colour ChooseColor receives as #FF8000.
        /// </summary>
        static readonly Color orange = new Color32(255, 128, 0, 255);

        [Fact]
        public void BodyShapeSlidersScaleBonesAndApplySavesShapeAndFoodType()
        {
            StartGame();
            // Slider 0 at 1.3 scales bone 0 on x and z but leaves y at 1; slider 8 at 0.6 gives
            // bone 8 an x near 0.8, not 0.6.
            Do("frames 70", "call Canvas/Sliders/[0] Slide 1.3", "call Canvas/Sliders/[8] Slide 0.6");
            var bones = Find("Body/Skeleton").transform;
            Assert.Equal(new Vector3(1.3f, 1, 1.3f), bones.GetChild(0).localScale);
            Near(0.8f, bones.GetChild(8).localScale.x);
            Do("call BodyShape RestoreDefault");
            Assert.All(Enumerable.Range(0, 9), i => Assert.Equal(Vector3.one, bones.GetChild(i).localScale));
            Do("call Canvas/Sliders/[4] Slide 1.5", "call BodyShape ChangeFoodType Canvas/FoodType/Plant");
            Assert.Equal(Find("Canvas/FoodType/Plant").transform.position, Find("Canvas/FoodType/Selection").transform.position);
            // The texture file at Progress.TexturePath is loaded back; pixel 100's red must be 64
            // + 100 / 4 = 89.
            var png = new Texture2D(2, 2);
            png.LoadImage(File.ReadAllBytes(Progress.TexturePath()));
            Assert.Equal(64 + 100 / 4, png.GetPixels32()[100].r);

            Do("call BodyShape ApplyChanges", "frames 2");
            // Apply saves the nine scales under 0bs0 to 0bs8, only bone 4 at 1.5, and the plant
            // choice as 0ft = 1.
            Assert.Equal(new[] { 1, 1, 1, 1, 1.5f, 1, 1, 1, 1 }, Enumerable.Range(0, 9).Select(i => PlayerPrefs.GetFloat("0bs" + i)));
            Assert.Equal((1, 1.5f), (PlayerPrefs.GetInt("0ft"), Find("Body/Skeleton").transform.GetChild(4).localScale.x));
            AssertNoErrors();
        }

        [Fact]
        public void PartsArePlacedMirroredOnTheSurfaceChargedMovedAndRefunded()
        {
            OpenEditor();
            Do("call Editor ChooseImprovement Canvas/Improvement/Abilities/AirBomb");
            Assert.Equal(("Air Bomb", "20"), (Text("Canvas/ImprovementInfo/Name"), Text("Canvas/ImprovementInfo/Cost")));
            Do("drag 100 700 1522 378");
            // The air bomb is placed as a mirrored pair: Part(0) at x 1.45 and Part(1) at -1.45,
            // with z angles 31.67 and 360 - 31.67.
            Assert.Equal((1.45f, -1.5f, -1.45f), (Part(0).position.x, Part(0).position.y, Part(1).position.x));
            Near(31.67f, Part(0).eulerAngles.z);
            Near(0, Part(1).eulerAngles.z + 31.67f - 360);
            // Dragging the placed part moves it down to y -1.94 and turns it to 42.53 degrees.
            Do("drag 1502 350 1522 330");
            Near(-1.94f, Part(0).position.y);
            Near(42.53f, Part(0).eulerAngles.z);

            // A claw needs a free hand: dropped on the bare body it is not placed.
            Do(next, "drag 380 700 1500 572", "frames 1");
            // Still only the two air-bomb parts, and the points stay at 5.
            Assert.Equal((2, 5), (Parts, Progress.points));
            Do("drag 100 700 1500 600", "drag 380 700 1500 572");
            var hand = Part(2).GetComponentInChildren<Hand>();
            // The claw, Part(4), is the hand's child and sits where the hand's parent is; the
            // points text still reads 5.
            Assert.Equal((Part(4), hand.parent.position, "5"), (hand.child, Part(4).position, Text("Canvas/Points")));
            // Dragging a part off the body removes a pair: 6 parts drop to 4 and the points text
            // rises to 25.
            Do("drag 1423 670 500 670", "frames 1");
            Assert.Equal((4, "25"), (Parts, Text("Canvas/Points")));

            // Eyes sit on the front; an eye blocks another eye but not the hand under it.
            Do(next, "drag 100 700 1300 700", "drag 240 700 1300 700", "drag 240 700 1500 583", "frames 1");
            // Of the three drags, two add a pair each, reaching 8 parts; Part(4) and Part(5)
            // mirror in x, and Part(6), a Fly Eye, rounds to x 1.
            Assert.Equal(8, Parts);
            Near(-1.55f, Part(4).position.z);
            Near(0, Part(4).position.x + Part(5).position.x);
            Assert.Equal(("Fly Eye", 1), (Part(6).name, Mathf.RoundToInt(Part(6).position.x)));
            AssertNoErrors();
        }

        [Fact]
        public void AbilitiesFillFourActiveSlotsAndOnePassiveAndUpgrade()
        {
            OpenEditor();
            Do(next, next, next);
            Do("drag 240 700 1300 400", "frames 1");
            // Without enough points the drag places nothing and charges nothing.
            Assert.Equal(("没有足够的技能点", 0, 5), (Said, Parts, Progress.points));

            Do("call Progress.SetPoints 50", "drag 380 700 1500 700", "drag 660 700 1500 700", "drag 800 700 1500 700",
                "drag 100 700 1300 700", "drag 520 700 1500 700");
            // After points are set to 50, five drags fill Slot0 to Slot3 and the passive slot,
            // leaving 35; icons are compared by sprite name.
            Assert.Equal("Tkaczka Kamuflaz Grzybek Czulki Odtrutka 35", string.Join(" ", "Slot0 Slot1 Slot2 Slot3 Passive".Split(' ').Select(Icon)) + " " + Progress.points);
            // A fifth active ability and a second passive are both refused with their own
            // messages, placing and charging nothing.
            Do("drag 240 700 1300 400", "frames 1");
            Assert.Equal(("主动能力达到上限", 2, 35), (Said, Parts, Progress.points));
            Do(next, "drag 800 700 1522 500", "frames 1");
            Assert.Equal(("被动能力达到上限", 2, 35), (Said, Parts, Progress.points));

            Do("call Editor ShowUpgradeWindow 0");
            // Slot 0's window shows cost 15; one upgrade raises it to level 1, leaves 32 points
            // and shows the next cost, 20.
            Assert.Equal(("15", "耐力消耗"), (Text("Canvas/Upgrade/Cost"), Text("Canvas/Upgrade/Description")));
            Do("call Editor UpgradeImprovement");
            Assert.Equal((1, 32, "20", "大小"), (Progress.abilities[0].level, Progress.points, Text("Canvas/Upgrade/Cost"), Text("Canvas/Upgrade/Description")));
            // Upgrading the passive once leaves 27 points and closes the window; reopening it then
            // gives the max-level message.
            Do("call Editor ShowUpgradeWindow 4", "call Editor UpgradeImprovement");
            Assert.Equal((1, 27, false), (Progress.passiveAbility.level, Progress.points, Find("Canvas/Upgrade").activeSelf));
            Do("call Editor ShowUpgradeWindow 4");
            Assert.Equal("能力达到上限", Said);
            // With 1 point the upgrade of slot 1 is refused and its level stays 0.
            Progress.points = 1;
            Do("call Editor ShowUpgradeWindow 1", "call Editor UpgradeImprovement");
            Assert.Equal(("没有足够的进化点", 0, 1), (Said, Progress.abilities[1].level, Progress.points));
            AssertNoErrors();
        }

        [Fact]
        public void AppearanceSwitchesWindowsAndRecoloursTheTextureFromTwoColours()
        {
            OpenEditor();
            Do("call Editor ChangeWindow");
            Assert.Equal(("外貌", "Colors", true, false), (Text("Canvas/Window"), Text("Canvas/Category"),
                Find("Canvas/Appearance").activeSelf, Find("Canvas/Improvement").activeSelf));
            Do(next);
            Assert.Equal("Textures", Text("Canvas/Category"));
            // Colour 0 is orange and colour 1 blue; texture 1 then paints pixel 0 blue and pixel
            // 32 orange.
            Do("call Editor ChooseColor 0 #FF8000", "call Editor ChooseColor 1 #0000FF", "call Editor ChangeTexture 1");
            var pixels = ((Texture2D)Find("Body").GetComponent<Renderer>().sharedMaterial.mainTexture).GetPixels32();
            Assert.Equal((Color.blue, orange), ((Color)pixels[0], (Color)pixels[32]));
            Assert.Equal(orange, Find("Canvas/Color0").GetComponent<Image>().color);
            Do("call Editor ChangeWindow");
            Assert.Equal(("提高", "Legs"), (Text("Canvas/Window"), Text("Canvas/Category")));
            AssertNoErrors();
        }

        [Fact]
        public void FinishNeedsLegsThenSavesAndTheMenuReopensTheSameCreature()
        {
            OpenEditor();
            Do("call Editor Finish");
            // With no legs Finish keeps the editor open and writes no 0i key.
            Assert.Equal(("至少需要一双腿", SceneName.CreatureEditor, false), (Said, Scene.current, PlayerPrefs.HasKey("0i")));

            // Hand and claw before the legs: the save puts legs first and keeps the claw after its hand.
            Do("call Progress.SetPoints 5", next, "drag 100 700 1500 600", "drag 380 700 1500 572", next, next,
                "drag 660 700 1500 700", next, "drag 100 700 1522 378", "call Editor ChooseColor 0 #FF8000", "call Editor ChangeTexture 1",
                "call Editor Finish", "frames 2");
            Assert.Equal(SceneName.Game, Scene.current);
            // Save keys by index: 0in0, 0in1 and 0in2 hold Normal, Hand and Claw, 0ih1 is 1, and
            // 0pt holds 3.
            Assert.Equal(("Normal", "Hand", 1, "Claw", 3), (PlayerPrefs.GetString("0in0"), PlayerPrefs.GetString("0in1"),
                PlayerPrefs.GetInt("0ih1"), PlayerPrefs.GetString("0in2"), PlayerPrefs.GetInt("0pt")));

            Do("call Controller Quit", "frames 3");
            var at = Find("Creature(Clone)").transform.position;
            // Clicks the screen at the creature's position shifted by (1, -2.5) units, at 72
            // pixels a unit from the centre 960, 540.
            Host.Play.Click(960 + (at.x + 1) * 72, 540 + (at.y - 2.5f) * 72);
            Do("frames 2");
            // The reopened creature has each saved part as a mirrored pair, legs first.
            Assert.Equal(new[] { "Normal", "Normal", "Hand", "Hand", "Claw", "Claw" }, Enumerable.Range(0, Parts).Select(i => Part(i).name));
            Assert.Equal((1.45f, -1.5f), (Part(0).position.x, Part(0).position.y));
            Assert.Equal(Part(4), Part(2).GetComponentInChildren<Hand>().child);
            Assert.Equal(("Szczypce", "Kamuflaz", "15"), (Icon("Slot0"), Icon("Slot1"), Text("Canvas/Points")));
            // Colour 0 and texture 1 come back with the creature.
            Assert.Equal((orange, 1), (Find("Canvas/Color0").GetComponent<Image>().color, Find("Editor").GetComponent<Script.CreatureEditor.EditorController>().textureId));
            AssertNoErrors();
        }

        [Fact]
        public void AClawOnTheFirstOfTwoHandPairsStaysOnThatPair()
        {
            PlayNewCreature(false, "call Progress.SetPoints 50", next, "drag 100 700 1500 600", "drag 100 700 1500 450", "drag 380 700 1500 572");
            var model = Find("Player/Root/Model").transform;
            // Two hand pairs are built, yet only two claws, each under an Anchor, exist in the
            // model.
            Assert.Equal("Base Normal Normal Hand Hand Hand Hand", string.Join(" ", model.GetChildren().Select(t => t.name)));
            Assert.Equal(2, model.GetComponentsInChildren<Transform>().Count(t => t.name == "Claw" && t.parent.name == "Anchor"));
            AssertNoErrors();
        }
    }
}
