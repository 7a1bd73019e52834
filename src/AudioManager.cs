/*
 * Keeps one persistent audio object that plays FMOD music themes, one-shot and tracked sound
 * events, and mutes music or sounds through snapshots. Awake removes duplicates, builds the themes
 * and snapshot instances, then replays the mute choices saved in PlayerPrefs through a BugHandler
 * found in the scene. Muting starts a cut snapshot and saves the choice; stopping that snapshot
 * with a fade-out brings the audio back. Sounds started by PlaySound are kept by event path so
 * StopSound and SetSoundParam can reach them later.
 */
using FMOD.Studio;
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    [EventRef]
    public string cutMusicSnap = "snapshot:/cutMusiques";
    [EventRef]
    public string cutSFXSnap = "snapshot:/cutSFX";
    [EventRef]
    public string lowerLobbySnap = "snapshot:/openFlight";

    private AudioTheme IntroTheme;
    private AudioTheme BackgroundTheme;
    private AudioTheme MainTheme;
    /// <summary>
    /// The theme stopped when another theme starts; MainTheme plays beside BackgroundTheme but is
    /// never CurrentTheme itself.
    /// </summary>
    private AudioTheme CurrentTheme;

    private EventInstance snapshotEvCutMusic;
    private EventInstance snapshotEvCutSFX;
    private EventInstance snapshotEvLowerLobby;

    /// <summary>
    /// True means audible; each flag is false exactly while its cut snapshot is started by the
    /// toggles below.
    /// </summary>
    private bool soundState = true;
    private bool musicState = true;
    public bool MusicActivated => musicState;
    public bool SoundsActivated => soundState;

    /// <summary>
    /// At most one clip per event path, since PlaySound replaces any earlier entry for the same
    /// event.
    /// </summary>
    private Dictionary<string, KeepLoadedAudioClip> audioClips;

    public static AudioManager Instance;

    // The mini-game being played (set when the Bob game or the slot machine starts) and the Bob game's own audio.
    public enum MiniGamePlaying { Bob, SlotCockpit }
    public MiniGamePlaying CurrentMiniGamePlayed;
    public BobAudioManager BobAudioManager;

    /// <summary>
    /// Lets SetLobbyMusicMode skip starting or stopping the snapshot when it is already in the
    /// asked mode.
    /// </summary>
    private bool currentLobbyMusicModeIsLower;

    private void Awake()
    {
        // The count includes this object, so above one means an earlier instance exists; the
        // duplicate goes before touching Instance.
        if (FindObjectsOfType<AudioManager>().Length > 1)
        {
            DestroyImmediate(this.gameObject);
            return;
        }
        Debug.LogWarning("AUDIO INSTANCE INIT");
        Instance = this;
        DontDestroyOnLoad(this.gameObject);

        InitThemes();
        audioClips = new Dictionary<string, KeepLoadedAudioClip>();
        // Created once and reused: start applies the snapshot's mix, stop removes it.
        snapshotEvCutMusic = RuntimeManager.CreateInstance(cutMusicSnap);
        snapshotEvCutSFX = RuntimeManager.CreateInstance(cutSFXSnap);
        snapshotEvLowerLobby = RuntimeManager.CreateInstance(lowerLobbySnap);

        //Cut PlayerPrefs sounds 

        //cut FX
        if (PlayerPrefs.HasKey("CutFX") && PlayerPrefs.GetString("CutFX") == "true")
        {
            FindObjectOfType<BugHandler>().ChangeSoundState();
        }

        //cut MUS
        if (PlayerPrefs.HasKey("CutMusic") && PlayerPrefs.GetString("CutMusic") == "true")
        {
            FindObjectOfType<BugHandler>().ChangeMusicState();
        }


    }

    private void InitThemes()
    {
        IntroTheme = new AudioTheme("event:/Musiques/mainTheme");
        BackgroundTheme = new AudioTheme("event:/Ambiances/main");
        MainTheme = new AudioTheme("event:/Musiques/Lobby");
    }

    public void StartIntroTheme()
    {
        // Does nothing while the intro already plays.
        if (IntroTheme.GetState() != FMOD.Studio.PLAYBACK_STATE.PLAYING)
        {
            IntroTheme.Start();
            if (CurrentTheme != null)
            {
                CurrentTheme.Stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                // MainTheme runs alongside BackgroundTheme without being CurrentTheme, so it needs
                // its own stop.
                MainTheme.Stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }
            CurrentTheme = IntroTheme;
        }
    }

    public void StartMainTheme()
    {
        // Only BackgroundTheme is checked; MainTheme is started and later stopped together with
        // it.
        if (BackgroundTheme.GetState() != FMOD.Studio.PLAYBACK_STATE.PLAYING)
        {
            BackgroundTheme.Start();
            MainTheme.Start();
            if (CurrentTheme != null)
            {
                CurrentTheme.Stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }
            CurrentTheme = BackgroundTheme;
        }
    }

    public void SetCurrentThemeParamValue(string param, float value)
    {
        if (CurrentTheme != null)
        {
            CurrentTheme.SetParamValue(param, value);
            // Mirrored so the lobby music follows the same parameter as the background it plays
            // with.
            if (CurrentTheme == BackgroundTheme)
            {
                MainTheme.SetParamValue(param, value);
            }
        }
    }

    public void PlayOneShot(string eventName)
    {
        RuntimeManager.PlayOneShot(eventName);
    }

    // The feedback sound of an error (error popups, refused purchases).
    public void PlayErrorSound()
    {
        PlayOneShot("event:/Feedbacks/wrong");
    }

    public void PlayOneShot(string eventName, float delay)
    {
        // Delay is in seconds, counted by a coroutine on this object.
        StartCoroutine(PlayOneShotWithDelay(eventName, delay));
    }
    private IEnumerator PlayOneShotWithDelay(string eventName, float delay)
    {
        yield return new WaitForSeconds(delay);
        RuntimeManager.PlayOneShot(eventName);
    }

    /// <summary>
    /// Returns the new state; muting saves "true" under CutFX so Awake can restore it next launch.
    /// </summary>
    public bool ChangeSoundState()
    {
        if (!soundState)
        {
            PlayerPrefs.SetString("CutFX", "false");
            snapshotEvCutSFX.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            soundState = true;
        }
        else if (soundState)
        {
            PlayerPrefs.SetString("CutFX", "true");
            snapshotEvCutSFX.start();
            soundState = false;
        }
        return soundState;
    }

    /// <summary>
    /// Same toggle as ChangeSoundState, using the CutMusic key and the music snapshot.
    /// </summary>
    public bool ChangeMusicState()
    {
        if (!musicState)
        {
            PlayerPrefs.SetString("CutMusic", "false");
            snapshotEvCutMusic.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            musicState = true;
        }
        else if (musicState)
        {
            PlayerPrefs.SetString("CutMusic", "true");
            snapshotEvCutMusic.start();
            musicState = false;
        }
        return musicState;
    }

    // The sound button: mutes music and sounds together while either plays, else turns both back on.
    public void MuteOrUnmuteGame()
    {
        // Example: music on, sounds off gives mute true, so only music toggles and both end off;
        // with both off, mute is false and both toggle back on.
        bool mute = musicState || soundState;
        if (musicState == mute) ChangeMusicState();
        if (soundState == mute) ChangeSoundState();
    }

    public void SetLobbyMusicMode(bool lower)
    {
        if (lower && !currentLobbyMusicModeIsLower)
        {
            snapshotEvLowerLobby.start();
            currentLobbyMusicModeIsLower = true;
        }
        else if (!lower && currentLobbyMusicModeIsLower)
        {
            snapshotEvLowerLobby.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            currentLobbyMusicModeIsLower = false;
        }
    }

    /// <summary>
    /// Replaying a tracked event stops the old instance at once and releases it before a fresh one
    /// starts, so only the newest is kept.
    /// </summary>
    public KeepLoadedAudioClip PlaySound(string eventName)
    {
        KeepLoadedAudioClip clip;
        if (audioClips.ContainsKey(eventName))
        {
            clip = audioClips[eventName];
            clip.Stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            clip.Release();
            clip = new KeepLoadedAudioClip(eventName);
            clip.Start();
        }
        else
        {
            clip = new KeepLoadedAudioClip(eventName);
            clip.Start();
        }
        audioClips[eventName] = clip;

        return clip;
    }

    /// <summary>
    /// Not stored in audioClips, so StopSound and SetSoundParam cannot reach it; the caller keeps
    /// the returned clip.
    /// </summary>
    public KeepLoadedAudioClip PlaySoundWithoutSaveWithParam(string eventName, string paramName, int paramValue)
    {
        KeepLoadedAudioClip clip = new KeepLoadedAudioClip(eventName);
        clip.SetParamValue(paramName, paramValue);
        clip.Start();
        return clip;
    }

    /// <summary>
    /// Unknown events are ignored; otherwise the clip is stopped with the given mode, released and
    /// dropped from tracking.
    /// </summary>
    public void StopSound(string eventName, FMOD.Studio.STOP_MODE mod = FMOD.Studio.STOP_MODE.IMMEDIATE)
    {
        KeepLoadedAudioClip theme = null;

        if (audioClips.ContainsKey(eventName))
        {
            theme = audioClips[eventName];
        }

        if (theme != null)
        {
            theme.Stop(mod);
            theme.Release();
            audioClips.Remove(eventName);
            theme = null;
        }
    }

    /// <summary>
    /// Only reaches clips started by PlaySound; other event paths are ignored.
    /// </summary>
    public void SetSoundParam(string eventName, string paramName, float value)
    {
        KeepLoadedAudioClip theme = null;

        if (audioClips.ContainsKey(eventName))
        {
            theme = audioClips[eventName];
        }

        if (theme != null)
        {
            theme.SetParamValue(paramName, value);
        }
    }

}
