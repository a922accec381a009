using UnityEngine;

/// <summary>
/// Plays the music and the sound effects, loaded from Resources by path, through two AudioSources
/// on an object of its own that lives across scenes. Volumes are 0 to 1 and kept in PlayerPrefs
/// ("Music" and "Sound", 1 when unset); the options screen treats them as on/off.
/// </summary>
public static class SoundManager
{
    public enum Music
    {
        MENU,
        START_GAME,
        END_GAME,
    }

    private const string PrefKey_Music = "Music";
    private const string PrefKey_Sfx = "Sound";

    /// <summary>
    /// Resources paths of the tracks, in the order of Music.
    /// </summary>
    private static readonly string[] MusicPaths = { "Music/Menu", "Music/StartGame", "Music/EndGame" };

    private static AudioSource _musicSource;
    private static AudioSource _sfxSource;

    /// <summary>
    /// Starts the track from its beginning, looping, unless that track is already playing.
    /// </summary>
    public static void PlayMusic(Music music)
    {
        AudioSource source = MusicSource();
        AudioClip clip = (AudioClip)Resources.Load(MusicPaths[(int)music], typeof(AudioClip));
        if (source.clip == clip && source.isPlaying)
        {
            return;
        }
        source.Stop();
        source.clip = clip;
        source.loop = true;
        source.volume = GetMusicVolume();
        source.Play();
    }

    /// <summary>
    /// An empty path plays nothing.
    /// </summary>
    public static void PlaySfx(string path)
    {
        PlaySfx(path, 1.0f);
    }

    /// <param name="volume">Scales the effects volume, e.g. 0.5 plays at half of it.</param>
    public static void PlaySfx(string path, float volume)
    {
        if (string.IsNullOrEmpty(path))
        {
            return;
        }
        PlaySfx((AudioClip)Resources.Load(path, typeof(AudioClip)), volume);
    }

    public static void PlaySfx(AudioClip clip)
    {
        PlaySfx(clip, 1.0f);
    }

    public static void PlaySfx(AudioClip clip, float volume)
    {
        float sfxVolume = GetSfxVolume();
        if (clip != null && sfxVolume > 0.0f)
        {
            SfxSource().PlayOneShot(clip, volume * sfxVolume);
        }
    }

    public static float GetSfxVolume()
    {
        return PlayerPrefs.GetFloat(PrefKey_Sfx, 1.0f);
    }

    public static void SetSfxVolume(float volume)
    {
        PlayerPrefs.SetFloat(PrefKey_Sfx, volume);
        PlayerPrefs.Save();
    }

    public static float GetMusicVolume()
    {
        return PlayerPrefs.GetFloat(PrefKey_Music, 1.0f);
    }

    /// <summary>
    /// The playing track follows the new volume at once.
    /// </summary>
    public static void SetMusicVolume(float volume)
    {
        PlayerPrefs.SetFloat(PrefKey_Music, volume);
        PlayerPrefs.Save();
        MusicSource().volume = volume;
    }

    private static AudioSource MusicSource()
    {
        if (_musicSource == null)
        {
            CreateSources();
        }
        return _musicSource;
    }

    private static AudioSource SfxSource()
    {
        if (_sfxSource == null)
        {
            CreateSources();
        }
        return _sfxSource;
    }

    private static void CreateSources()
    {
        GameObject go = new GameObject("SoundManager");
        Object.DontDestroyOnLoad(go);
        _musicSource = go.AddComponent<AudioSource>();
        _sfxSource = go.AddComponent<AudioSource>();
    }
}
