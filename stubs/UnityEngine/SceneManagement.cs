// Stand-in for the Unity engine: UnityEngine.SceneManagement (SceneManager, Scene); scenes are set-ups registered with StandInEngine.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    readonly int index;
    internal Scene(int index) { this.index = index; }
    // the scene's root objects (DontDestroyOnLoad ones belong to their own scene, index -1), in order
    public GameObject[] GetRootGameObjects()
    {
        var r = new List<GameObject>();
        foreach (var t in StandInEngine.roots)
            if (!t.destroyed && !t.go.isAsset && t.go.keep == (index == -1) && (index == -1 || index == StandInEngine.sceneIndex)) r.Add(t.go);
        return r.ToArray();
    }
}

public static class SceneManager
{
    public static Scene GetActiveScene() => new Scene(StandInEngine.sceneIndex);
    public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(buildIndex);
    // the load happens at the end of the current frame
    public static void LoadScene(int sceneBuildIndex) => StandInEngine.pendingScene = sceneBuildIndex;
}
