using System;
using System.Collections.Generic;
using System.IO;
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
            StandInEngine.Print = printed.Add;
            StandInEngine.Reset();
            UnityEngine.Random.InitState(7);
        }

        public void Dispose()
        {
            StandInEngine.Reset();
            if (Directory.Exists(saveFolder)) Directory.Delete(saveFolder, true);
        }
    }
}
