/// <summary>
/// Records the scene in current, then loads it by build index.
/// </summary>
public class Scene
{
    public static SceneName current;

    public static void Load(SceneName sceneName)
    {
        current = sceneName;

        UnityEngine.SceneManagement.SceneManager.LoadScene((int)sceneName);
    }
}
