using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

// The engine stand-in is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Each test starts from a clean engine with its own save folder, online, and a fixed seed.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string saveFolder;
        protected readonly List<string> printed = new List<string>();

        protected EngineTest()
        {
            saveFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_SAVE_DIR", saveFolder);
            Environment.SetEnvironmentVariable("GAME_OFFLINE", null);
            Environment.SetEnvironmentVariable("GAME_AD_NO_FILL", null);
            StandInEngine.Print = printed.Add;
            StandInEngine.Reset();
            // The game's static flags outlive a scene, as they would outlive one run.
            Info.pro = Info.pause = Info.gameOver = false;
            UnityEngine.Random.InitState(7);
        }

        /// <summary>
        /// Opens the Menu through the host's scene set-ups, as `dotnet run --project host` does.
        /// </summary>
        protected static void StartGame()
        {
            Scenes.RegisterAll();
            StandInEngine.LoadScene((int)SceneName.Menu);
        }

        /// <summary>
        /// Runs host commands (README), one a string.
        /// </summary>
        protected static void Do(params string[] commands)
        {
            foreach (string command in commands) Play.Execute(command);
        }

        /// <summary>
        /// From an empty save: the egg, body shape (plant eater when asked), Normal legs and then the
        /// given editor commands, Finish; the Game scene is open afterwards.
        /// </summary>
        protected static void PlayNewCreature(bool plantEater, params string[] editorCommands)
        {
            StartGame();
            Do("frames 70");
            if (plantEater) Do("call BodyShape ChangeFoodType Canvas/FoodType/Plant");
            Do("call BodyShape ApplyChanges", "frames 2", "drag 100 700 1522 378");
            Do(editorCommands);
            Do("call Editor Finish", "frames 2");
        }

        protected void AssertNoErrors() =>
            Assert.DoesNotContain(printed, line => line.Contains("Exception") || line.StartsWith("!"));

        protected static GameObject Find(string path) => Play.Find(path);

        public void Dispose()
        {
            StandInEngine.Reset();
            if (Directory.Exists(saveFolder)) Directory.Delete(saveFolder, true);
        }
    }
}
