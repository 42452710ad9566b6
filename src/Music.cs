/*
 * Plays background music per scene and one-shot sound effects. Menu and editor scenes get the menu
 * clip. The game scene gets a random clip not yet used in the current round, tracked by
 * playedMusic and cleared once every clip has played. A clip already playing is not restarted, and
 * each sound effect gets a temporary AudioSource object.
 */
using UnityEngine;

/// <summary>
/// Persists across scene loads. Only the first instance registers as Library.music; later copies are destroyed.
/// </summary>
public class Music : MonoBehaviour {
    [Header("Music")]
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip menuMusic;
    [SerializeField] private AudioClip[] musics;

    /// <summary>
    /// One flag per entry in musics; amountOfPlayedSongs counts the flags set to true.
    /// </summary>
    [SerializeField] private bool[] playedMusic;
    private int amountOfPlayedSongs;

    [Header("Sounds")]
    [SerializeField] private GameObject audioSourceObject;
    [SerializeField] private AudioClip[] soundEffects;

    private void Awake() {
        if (!Library.music) {
            Library.music = this;
        } else {
            // A scene that is loaded again brings its own copy; the registered one plays on.
            Destroy(gameObject);
            return;
        }

        RestartSongsRegister();

        DontDestroyOnLoad(gameObject);
    }

    private void RestartSongsRegister() {
        playedMusic = new bool[musics.Length];
        amountOfPlayedSongs = 0;
    }

    public void Play(SceneName sceneName) {
        AudioClip actualMusic = GetAudioClip(name);

        switch (sceneName) {
            case SceneName.Menu:
            case SceneName.BodyShapeEditor:
            case SceneName.CreatureEditor:
                actualMusic = menuMusic;
                break;
            case SceneName.Game:
                int song;
                do {
                    // Redraws until an unplayed index comes up; because the register is reset
                    // after the last clip, at least one unplayed index always remains.
                    song = Random.Range(0, musics.Length);
                } while (playedMusic[song]);

                playedMusic[song] = true;
                actualMusic = musics[song];

                amountOfPlayedSongs += 1;
                // With four clips, the fourth pick clears all flags, so the next game scene may
                // repeat any clip, even the one just played.
                if (amountOfPlayedSongs == musics.Length) {
                    RestartSongsRegister();
                }
                break;
        }

        // Going back to a menu-type scene while the menu clip plays keeps it going instead of
        // starting over.
        if (audioSource.isPlaying && audioSource.clip == actualMusic) return;

        audioSource.clip = actualMusic;
        audioSource.Play();
    }

    public void Stop() => audioSource.Stop();

    #region method: GetAudioClip()
    private AudioClip GetAudioClip(string name) {
        foreach (AudioClip clip in musics)
            if (clip.name == name) return clip;
        return null;
    }
    #endregion

    private void PlaySound(AudioClip clip) {
        var instantiatedAudioSource = Instantiate(audioSourceObject);
        var audioSource = instantiatedAudioSource.GetComponent<AudioSource>();

        audioSource.clip = clip;
        audioSource.Play();

        Destroy(instantiatedAudioSource, clip.length);
    }

    #region enumerator: Effect
    public enum Effect {
        Babel
    }
    #endregion

    /// <summary>
    /// Effect values index soundEffects, so Babel uses element 0.
    /// </summary>
    public void PlaySoundEffect(Effect effect) => PlaySound(soundEffects[(int)effect]);

    [System.Serializable]
    public class MusicLand {
        public AudioClip[] audioClip;
    }
}
