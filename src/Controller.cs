/*
 * Runs the in-game flow of pausing, losing, winning, reviving and leaving the scene. State changes
 * go through Time.timeScale and the shared Info.gameOver and Info.pause flags, which OnSceneQuit
 * resets before each scene load here. SetDNA calls Win once DNA reaches 1. Defeat offers one
 * revive, requested through Library.plug and granted by ResumeGame.
 */
using UnityEngine;
using UnityEngine.UI;

public class Controller : MonoBehaviour {
    [Header("State")]
    [Range(0.0f, 1.0f)] public float DNA;

    [Header("Requirement")]
    public GameObject enemySound;
    public GameObject menu;
    public GameObject gameOver, pauseIcon, loadingText;

    private bool gameComplited;
    private bool reviveUsed;

    private void Update() {
        if (Input.GetKeyDown(KeyCode.Escape) && !Info.gameOver) {
            Pause();
        }
    }

    public void PlayEnemySound(Vector3 position) {
        const float lengthOfAudio = 0.384f;
        Destroy(Instantiate(enemySound, position, Quaternion.identity), lengthOfAudio);
    }

    public void SetDNA(float value) {
        DNA += value;
        if (DNA >= 1.0f) Win();
    }

    #region methods: Defeat / GameOver / HideReviveOption
    public void Defeat() {
        GameOver("游戏结束");
        // The revive option stays only on the first defeat and only while a network is reachable,
        // because ResumeGame sets reviveUsed.
        if (reviveUsed || Application.internetReachability == NetworkReachability.NotReachable) {
            HideReviveOption();
        }
    }

    private void GameOver(string communique) {
        gameOver.SetActive(true);
        gameOver.GetComponentInChildren<Text>().text = communique;

        if (pauseIcon) pauseIcon.SetActive(false);

        Info.gameOver = true;
        // A time scale of 0 halts scaled time until ResumeGame or OnSceneQuit sets it back to 1.
        Time.timeScale = 0.0f;
    }

    public void HideReviveOption() => gameOver.transform.Find("Revive").gameObject.SetActive(false);
    #endregion

    #region method: ResumeGame
    public void ResumeGame() {
        gameOver.SetActive(false);
        if (pauseIcon) pauseIcon.SetActive(true);
        loadingText.SetActive(false);

        Library.player.health = Library.player.maxHealth;
        Library.player.SetStamina(Engine.maxStamina);

        Library.ui.UpdateHealthBar();
        Library.ui.UpdateStaminaBar();

        reviveUsed = true;
        Info.gameOver = false;
        Time.timeScale = 1.0f;
    }
    #endregion

    #region methods: Win / LoadEditorScene / OnSceneQuit / Pause
    public void Win() {
        HideReviveOption();
        // With amountOfLevels 5, missions 0 to 3 advance; mission 4 marks the game complete, so
        // Restart then loads the menu.
        if (Progress.mission + 1 < Engine.amountOfLevels) {
            Progress.NextMission(1);
            GameOver("关卡完成");
        } else {
            gameComplited = true;
            GameOver("达到最后一关");
        }
    }

    public void LoadEditorScene() {
        OnSceneQuit();
        Scene.Load(SceneName.CreatureEditor);
    }

    private void OnSceneQuit() {
        Info.gameOver = Info.pause = false;
        Time.timeScale = 1.0f;
    }

    public void Pause() {
        // Info.pause still holds the state from before the toggle, so the icon and time scale take
        // their resumed values when leaving pause and their paused values when entering it.
        if (pauseIcon) pauseIcon.SetActive(Info.pause);

        Time.timeScale = Info.pause.ToInt();
        Info.pause = !Info.pause;
        menu.SetActive(Info.pause);
    }
    #endregion

    #region methods: Restart / Quit / RewardVideo
    public void Restart() {
        OnSceneQuit();
        Scene.Load(gameComplited ? SceneName.Menu : SceneName.Game);
    }
    public void Quit() {
        OnSceneQuit();
        Scene.Load(SceneName.Menu);
    }

    public void RewardVideo() {
        gameOver.SetActive(false);
        loadingText.SetActive(true);
        Library.plug.RewardVideo();
    }
    #endregion
}
