// Stand-in for FMOD Studio (FMOD, FMOD.Studio, FMODUnity): nothing is heard; each event instance keeps its state
// (playing or stopped, paused, parameters, volume, released) and the one-shots played are kept.
using System;
using System.Collections.Generic;

namespace FMOD
{
    /// <summary>
    /// Only three result codes, numbered 0 to 2, while FMOD has many more, so no error code here
    /// has FMOD's number.
    /// </summary>
    public enum RESULT { OK, ERR_INVALID_HANDLE, ERR_INVALID_PARAM }
}

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }
    public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED, STARTING, STOPPING }

    public class EventInstance
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        private PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
        private bool released;

        internal EventInstance(string path) { Path = path; }

        public string Path { get; }
        public bool Paused { get; private set; }
        public float Volume { get; private set; } = 1f;

        /// <summary>
        /// Start and stop change the state at once and stop ignores its mode, where FMOD passes
        /// through STARTING and, on a fade-out, STOPPING.
        /// </summary>
        public RESULT start() { if (released) return RESULT.ERR_INVALID_HANDLE; state = PLAYBACK_STATE.PLAYING; return RESULT.OK; }
        public RESULT stop(STOP_MODE mode) { if (released) return RESULT.ERR_INVALID_HANDLE; state = PLAYBACK_STATE.STOPPED; return RESULT.OK; }
        public RESULT setPaused(bool paused) { if (released) return RESULT.ERR_INVALID_HANDLE; Paused = paused; return RESULT.OK; }
        public RESULT setVolume(float volume) { if (released) return RESULT.ERR_INVALID_HANDLE; Volume = volume; return RESULT.OK; }
        public RESULT release() { released = true; state = PLAYBACK_STATE.STOPPED; return RESULT.OK; }
        public bool isValid() => !released;

        public RESULT getPlaybackState(out PLAYBACK_STATE playbackState)
        {
            playbackState = state;
            return released ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT getParameter(string name, out ParameterInstance instance)
        {
            instance = released || string.IsNullOrEmpty(name) ? null : new ParameterInstance(this, name);
            return instance == null ? RESULT.ERR_INVALID_PARAM : RESULT.OK;
        }

        public RESULT getParameterValue(string name, out float value)
        {
            if (name == null || !parameters.TryGetValue(name, out value)) value = 0f;
            return released ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        internal RESULT SetParameter(string name, float value)
        {
            if (released) return RESULT.ERR_INVALID_HANDLE;
            parameters[name] = value;
            return RESULT.OK;
        }
    }

    public class ParameterInstance
    {
        private readonly EventInstance owner;
        private readonly string name;

        internal ParameterInstance(EventInstance owner, string name) { this.owner = owner; this.name = name; }

        public RESULT setValue(float value) => owner.SetParameter(name, value);
    }
}

namespace FMODUnity
{
    using FMOD.Studio;

    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute { }

    public static class RuntimeManager
    {
        /// <summary>The paths of the one-shot events played so far, oldest first.</summary>
        public static readonly List<string> PlayedOneShots = new List<string>();

        /// <summary>
        /// Any path makes an instance here, where FMODUnity throws for an event it cannot find.
        /// </summary>
        public static EventInstance CreateInstance(string path) => new EventInstance(path);
        public static void PlayOneShot(string path) => PlayedOneShots.Add(path);
    }
}
