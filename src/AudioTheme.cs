/*
 * Wraps one FMOD Studio event instance, created in the constructor from the event path, and
 * forwards start, stop, pause, volume and parameter calls to it; callers release it when done.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;
using System;

[Serializable]
public class AudioTheme
{
    [EventRef]
    public string themeName;
    protected FMOD.Studio.EventInstance themeEv;
    protected FMOD.Studio.ParameterInstance themeParam;
    protected FMOD.Studio.PLAYBACK_STATE playState;

    //CLASS

    public AudioTheme(string name)
    {
        themeName = name;
        themeEv = RuntimeManager.CreateInstance(themeName);
    }

    public void Start()
    {
        if (themeEv != null)
        {
            themeEv.start();
        }
    }

    /// <summary>
    /// Only starts the event: the parameter name and value are ignored here, though subclasses can
    /// override this.
    /// </summary>
    public virtual void Start(string startParam, float startValue)
    {
        if (themeEv != null)
        {
            themeEv.start();
        }
    }

    public void Stop(FMOD.Studio.STOP_MODE stopMode)
    {
        if (themeEv != null)
        {
            themeEv.stop(stopMode);
        }
    }

    public void Pause(bool pause)
    {
        themeEv.setPaused(pause);
    }

    public FMOD.Studio.PLAYBACK_STATE GetState()
    {
        // The state read is also kept in playState until the next call.
        themeEv.getPlaybackState(out playState);
        return playState;
    }

    public void SetParamValue(string param, float value)
    {
        // The named parameter is looked up on every call, and the value is set only if it is
        // found.
        themeEv.getParameter(param, out themeParam);
        if (themeParam != null)
        {
            themeParam.setValue(value);
        }
    }

    public void SetVolume(float value)
    {
        themeEv.setVolume(value);
    }

    public void Release()
    {
        themeEv.release();
    }

    public float GetParamValue(string param)
    {
        float value;
        themeEv.getParameterValue(param, out value);
        return value;
    }

    public bool IsValid()
    {
        return themeEv.isValid();
    }
}


[Serializable]
public class KeepLoadedAudioClip : AudioTheme
{
    /// <summary>
    /// Playback begins as soon as one is constructed.
    /// </summary>
    public KeepLoadedAudioClip(string name) : base(name)
    {
        Start();
    }
}
