/*
 * Tests the main menu scene by driving the running game with scripted commands through Do and
 * Play, then checking scenes, save files, PlayerPrefs and UI objects. TwoSaves is the shared
 * setup. The first call builds two creatures through the editors and moves the save folder aside.
 * Every call copies that folder back, resets the engine, seeds Random with 7 so draws repeat from
 * test to test, and starts on the Menu. Small helpers find creatures and UI objects by name and
 * turn world positions into screen clicks.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class MenuTests : EngineTest
    {
        /// <summary>
        /// Folder holding the two saves built by the first TwoSaves call; static so later tests in
        /// the class reuse it, and null until it exists.
        /// </summary>
        static string made;

        // Two saves made once through the editors (the second with Hands); the Menu opens on a copy.
        void TwoSaves()
        {
            // Building saves through the editors is slow, so it happens once; later calls only
            // copy the files.
            if (made == null)
            {
                StartGame();
                for (int i = 0; i < 2; i++)
                {
                    // The second creature needs a new slot, so it clicks the same egg point that
                    // TheEggStartsTheNextSlotWithFivePoints clicks; the first starts with no save
                    // and goes to the editor by itself.
                    if (i > 0) Do("click 1860 72");
                    // Waits for the editor scene, applies the body shape, then drags a part onto
                    // the body.
                    Do("frames 70", "call BodyShape ApplyChanges", "frames 2", "drag 100 700 1522 378");
                    // Only the second creature switches category and drags one more part, which is
                    // where its Hand comes from.
                    if (i > 0) Do("call Editor ChangeCategory true", "drag 100 700 1500 600");
                    Do("call Editor Finish");
                    // Returns to the Menu so the next round, and the move below, start from a
                    // saved state.
                    Menu();
                }
                // The folder is moved rather than copied so it can be recreated empty below; the
                // assignment inside the call records the new path.
                Directory.Move(saveFolder, made = saveFolder + "-made");
            }
            Directory.CreateDirectory(saveFolder);
            // Copies each file by name into the fresh folder, so every test begins from the same
            // two saves.
            foreach (var file in Directory.GetFiles(made)) File.Copy(file, Saved(Path.GetFileName(file)));
            StandInEngine.Reset();
            // Seed 7 is also used by the ad test, so random draws in the menu come out the same
            // after each setup.
            UnityEngine.Random.InitState(7);
            StartGame();
            // One frame lets the menu's start code load the saves.
            Do("frames 1");
        }

        string Saved(string name) => Path.Combine(saveFolder, name);

        static void Menu() => StandInEngine.LoadScene((int)SceneName.Menu);

        /// <summary>
        /// Creatures are scene roots with the clone name; index 1 is the save with Hands, as the
        /// first test asserts.
        /// </summary>
        static GameObject[] Creatures() => Play.Roots().Where(g => g.name == "Creature(Clone)").ToArray();

        /// <summary>
        /// Maps a world point to the screen at 72 pixels per unit, with world (-1, 2.5) at the
        /// centre (960, 540); for example, world (0, 3) gives (1032, 576).
        /// </summary>
        static void Click(Vector3 world) => Play.Click(960 + (world.x + 1) * 72, 540 + (world.y - 2.5f) * 72);

        static bool Active(string path) => Find(path).activeInHierarchy;

        [Fact]
        public void MenuLoadsEverySaveAsAWalkingCreature()
        {
            TwoSaves();
            var creatures = Creatures();
            Assert.True(creatures.Length == 2 && creatures[1].GetComponentInChildren<Hand>());
            var body = creatures[1].GetComponent<Creature>().body.GetComponent<Renderer>().material;
            // The body texture must encode to the same bytes as 1.png, so the saved picture is
            // loaded unchanged.
            Assert.Equal(File.ReadAllBytes(Saved("1.png")), ((Texture2D)body.mainTexture).EncodeToPNG());
            Vector3 before = creatures[0].transform.position;
            Do("frames 30");
            // A new position after 30 frames shows that the creature walks.
            Assert.NotEqual(before, creatures[0].transform.position);
            var music = Library.music.GetComponent<AudioSource>();
            Assert.True(Active("Canvas/Main/DeveloperAd(Clone)") && music.isPlaying && music.clip.name == "Menu");
            Assert.Single(Play.Roots(), g => g.name == "Plug(Clone)");
            AssertNoErrors();
        }

        [Fact]
        public void TheEggStartsTheNextSlotWithFivePoints()
        {
            TwoSaves();
            Play.Click(1860, 72);
            // With saves 0 and 1 present, the egg starts slot 2 with 5 points and white-and-black
            // colours.
            Assert.True(Progress.id == 2 && Progress.points == 5);
            Assert.Equal(new Color32[] { Color.white, Color.black }, Progress.LoadColors());
            Assert.True(Find("Jajo").GetComponent<Animation>().IsPlaying("birth"));
            // The Menu stays during the 55 frames of the birth animation; 8 frames later the body
            // editor has opened.
            Do("frames 55");
            Assert.Equal(SceneName.Menu, Scene.current);
            Do("frames 8");
            Assert.Equal(SceneName.BodyShapeEditor, Scene.current);
        }

        [Fact]
        public void ClickingACreatureOpensItInTheEditor()
        {
            TwoSaves();
            // Clicking the second creature opens it in the CreatureEditor as slot 1, with its Hand
            // under Improvements.
            Click(Creatures()[1].transform.position);
            Do("frames 1");
            Assert.True(Scene.current == SceneName.CreatureEditor && Progress.id == 1);
            Assert.NotEmpty(Find("Improvements").GetComponentsInChildren<Hand>());
        }

        [Fact]
        public void RemovingACreatureMovesTheLaterSaveDown()
        {
            TwoSaves();
            // 1.png is read now because, after slot 0 is removed, the same bytes must appear as
            // 0.png.
            var png = File.ReadAllBytes(Saved("1.png"));
            var creatures = Creatures();
            // Turns on removing mode; the button turning red confirms it.
            Do("call MainMenu ToggleRemoving Canvas/Main/Remove");
            Assert.Equal(new Color(0.8f, 0.2f, 0.2f), Find("Canvas/Main/Remove").GetComponent<Image>().color);
            // Empty ground: nothing happens.
            Play.Click(60, 1040);
            Assert.False(Active("Canvas/Delete"));
            // In removing mode a click on creature 0 opens the Delete window after 40 frames and
            // pauses time.
            Click(creatures[0].transform.position);
            Do("frames 40");
            Assert.True(Active("Canvas/Delete") && Time.timeScale == 0);
            // Confirming removes the creature, returns the camera, closes the window and sets time
            // back to 1.
            Do("call MainMenu RemoveCreature", "frames 40");
            Assert.Equal(MenuScene.CameraPosition, Camera.main.transform.position);
            Assert.True(!creatures[0] && Active("Canvas/Main") && !Active("Canvas/Delete") && Time.timeScale == 1);
            Assert.Equal(png, File.ReadAllBytes(Saved("0.png")));
            // Slot 1's files and PlayerPrefs entries have moved down to slot 0, and nothing is
            // left under slot 1.
            Assert.True(PlayerPrefs.GetInt("0i") == 2 && !File.Exists(Saved("1.png")) && !PlayerPrefs.HasKey("1a"));
            // With removing mode off again, the remaining creature now opens as slot 0.
            Do("call MainMenu ToggleRemoving Canvas/Main/Remove");
            Click(creatures[1].transform.position);
            Assert.Equal(0, Progress.id);
        }

        [Fact]
        public void ControlIsStoredAndRestoredOnTheNextStart()
        {
            StartGame();
            // Choosing control 1 stores it as the string "1" under Options and leaves the Main
            // window showing.
            Do("frames 1", "call MainMenu WindowShow Canvas/Options", "call MainMenu Control 1");
            Assert.True(PlayerPrefs.GetString("Options") == "1" && Active("Canvas/Main"));
            // The field is cleared before reloading, so the 1 read afterwards can only come from
            // PlayerPrefs.
            Info.controlType = 0;
            Menu();
            Do("frames 1");
            Assert.Equal(1, Info.controlType);
        }

        [Fact]
        public void WindowsReturnAndEscapeQuitsFromTheMain()
        {
            TwoSaves();
            Do("call MainMenu WindowShow Canvas/Options", "call MainMenu Return");
            Assert.True(Active("Canvas/Main"));
            Do("call MainMenu WindowShow Canvas/Credits");
            // With the scrollbar at 0.5, MoveText places the credits text at y 1050.
            Find("Canvas/Credits/Scrollbar").GetComponent<Scrollbar>().value = 0.5f;
            Do("call MainMenu MoveText", "call MainMenu WindowThanks");
            Assert.Equal(1050f, Find("Canvas/Credits/Text").transform.localPosition.y);
            Assert.True(Active("Canvas/Thanks"));
            // A communique hides Main and shows its text; 75 frames later Main is back.
            Do("call MainMenu Return", "call MainMenu Communique Hi", "frames 2");
            Assert.True(Active("Canvas/Communique/Text") && !Active("Canvas/Main"));
            Assert.Equal("Hi", Find("Canvas/Communique/Text").GetComponent<Text>().text);
            Do("frames 75", "call MainMenu Help");
            Assert.True(Active("Canvas/Main") && printed.Contains("OpenURL: https://help.example/video"));
            // Escape pressed on the Main window asks the engine to quit.
            Do("key Escape");
            Assert.True(StandInEngine.QuitRequested);
        }

        [Fact]
        public void DeveloperAdShowsEachIconOnceAndOpensItsPage()
        {
            TwoSaves();
            DeveloperAd ad = null;
            // The same draws each time: the first icon is never the one shown last.
            foreach (int shown in new[] { 1, 2 })
            {
                // Stores which icon was shown last; reseeding before each load gives the same
                // draws, yet the new icon still differs from the stored one.
                PlayerPrefs.SetInt("developerAd", shown);
                UnityEngine.Random.InitState(7);
                Menu();
                Do("frames 1");
                ad = Find("Canvas/Main/DeveloperAd(Clone)").GetComponent<DeveloperAd>();
                Assert.NotEqual(ad.icons[shown], ad.image.sprite);
            }
            Do("frames 150");
            var names = new List<string>();
            // Samples the sprite every 300 frames; each run of three samples must hold three
            // different icons.
            for (int i = 0; i < 6; i++, Do("frames 300")) names.Add(ad.image.sprite.name);
            Assert.True(names.Take(3).Distinct().Count() == 3 && names.Skip(3).Distinct().Count() == 3);
            ad.image.sprite = ad.icons[0];
            ad.Open();
            ad.image.sprite = ad.icons[1];
            ad.Open();
            // Open prints one OpenURL line per call, and the text after '=' is the page that
            // belongs to the shown icon.
            Assert.Equal(new[] { "com.BelsaRa.Cells", "com.Dev.App" }, printed.Where(l => l.StartsWith("OpenURL")).Select(l => l.Split('=')[1]));

            // A single icon is shown again at each change.
            var single = Object.Instantiate(ad.gameObject, ad.transform.parent).GetComponent<DeveloperAd>();
            single.icons = new[] { ad.icons[2] };
            // Frames run on a background thread with a ten-second limit, so a change that never
            // finishes with one icon fails the test rather than hanging it.
            var run = new Thread(() => Do("frames 310")) { IsBackground = true };
            run.Start();
            Assert.True(run.Join(10000));
            Assert.Equal(ad.icons[2], single.image.sprite);
        }

        [Fact]
        public void MenuTrackPlaysOnAndEachGameDrawsANewTrack()
        {
            StartGame();
            var music = Library.music.GetComponent<AudioSource>();
            Do("frames 70");
            Assert.Equal(SceneName.BodyShapeEditor, Scene.current); // no save: a new creature by itself
            Do("call BodyShape ApplyChanges", "frames 2", "drag 100 700 1522 378");
            // No restart in the CreatureEditor.
            Assert.True(music.clip.name == "Menu" && music.time > 2.3f);
            var tracks = new List<string>();
            // Finish and each Restart draw a track; once sorted they are Game1 to Game3, so the
            // three draws differ.
            foreach (var call in new[] { "Editor Finish", "Controller Restart", "Controller Restart" })
            {
                Do("call " + call, "frames 2");
                tracks.Add(music.clip.name);
            }
            Assert.Equal(new[] { "Game1", "Game2", "Game3" }, tracks.OrderBy(t => t));
            // Each scene brings its own Music object; only the first one stays.
            Assert.Single(Object.FindObjectsOfType<Music>());
        }
    }
}
