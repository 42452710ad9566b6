// Stand-in for the Unity engine: UnityEngine.SceneManagement (SceneManager, Scene); scenes are set-ups registered with StandInEngine.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly int index;
        internal Scene(int index) { this.index = index; }
        public int buildIndex => index;
        public string name => StandInEngine.sceneNames.TryGetValue(index, out var n) ? n : index < 0 ? "DontDestroyOnLoad" : "Scene" + index;
        public string path => "Assets/Scenes/" + name + ".unity";
        public bool isLoaded => index == StandInEngine.sceneIndex || index == -1;
        public bool IsValid() => StandInEngine.scenes.ContainsKey(index) || index == -1;
        public int rootCount => GetRootGameObjects().Length;
        /// <summary>The scene's root objects (DontDestroyOnLoad ones belong to their own scene, index -1), in order.</summary>
        public GameObject[] GetRootGameObjects()
        {
            var r = new List<GameObject>();
            foreach (var t in StandInEngine.roots)
                if (!t.destroyed && !t.go.isAsset && t.go.keep == (index == -1) && (index == -1 || index == StandInEngine.sceneIndex)) r.Add(t.go);
            return r.ToArray();
        }
        public static bool operator ==(Scene a, Scene b) => a.index == b.index;
        public static bool operator !=(Scene a, Scene b) => a.index != b.index;
        public override bool Equals(object o) => o is Scene s && s.index == index;
        public override int GetHashCode() => index;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        internal static void RaiseLoaded(int index) => sceneLoaded?.Invoke(new Scene(index), LoadSceneMode.Single);
        public static int sceneCount => 1;
        public static int sceneCountInBuildSettings { get { int n = 0; foreach (var k in StandInEngine.scenes.Keys) n = Math.Max(n, k + 1); return n; } }
        public static Scene GetActiveScene() => new Scene(StandInEngine.sceneIndex);
        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(buildIndex);
        /// <summary>The load happens at the end of the current frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => StandInEngine.pendingScene = sceneBuildIndex;
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(sceneBuildIndex);
        public static void LoadScene(string sceneName) => LoadScene(IndexOf(sceneName));
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(sceneName);
        static int IndexOf(string sceneName)
        {
            foreach (var kv in StandInEngine.sceneNames) if (kv.Value == sceneName) return kv.Key;
            throw new ArgumentException($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
        }
    }
}
