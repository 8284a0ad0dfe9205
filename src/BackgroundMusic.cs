using Assets;
using UnityEngine;

/// <summary>
/// The music that plays across scenes: one of the main menu, the race or the game over, at the
/// volume of the settings. The first instance is kept across scene loads.
/// </summary>
public class BackgroundMusic : MonoBehaviour
{
    public AudioClip MainMenuMusic;
    public AudioClip GameMusic;
    public AudioClip GameOverMusic;

    private static BackgroundMusic instance;
    private AudioSource audioSource;
    private bool muted;

    /// <summary>
    /// Made on first use when no scene brought one.
    /// </summary>
    public static BackgroundMusic Instance
    {
        get
        {
            if (instance == null)
            {
                new GameObject("BackgroundMusic").AddComponent<BackgroundMusic>();
            }
            return instance;
        }
    }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
        audioSource.loop = true;
    }

    public void PlayMainMenuMusic()
    {
        Play(MainMenuMusic);
    }

    public void PlayGameMusic()
    {
        Play(GameMusic);
    }

    public void PlayGameOverMusic()
    {
        Play(GameOverMusic);
    }

    public void StopGameMusic()
    {
        audioSource.Stop();
    }

    /// <summary>
    /// Silences the music until the next UpdateMusicStatus, as the pause window does.
    /// </summary>
    public void Mute()
    {
        muted = true;
        audioSource.volume = 0;
    }

    public void UpdateMusicStatus()
    {
        muted = false;
        audioSource.volume = GameSettings.Instance.MusicVolume;
        if (audioSource.volume <= 0)
        {
            audioSource.Pause();
        }
        else if (!audioSource.isPlaying && audioSource.clip != null)
        {
            audioSource.Play();
        }
    }

    private void Play(AudioClip clip)
    {
        if (audioSource.clip == clip && audioSource.isPlaying)
        {
            return;
        }
        audioSource.clip = clip;
        audioSource.volume = muted ? 0 : GameSettings.Instance.MusicVolume;
        if (audioSource.volume > 0)
        {
            audioSource.Play();
        }
    }
}
