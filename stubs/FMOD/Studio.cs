// Stand-in for the FMOD Studio API (FMOD, FMOD.Studio): event, bus and VCA handles that keep their state; no sound.
using System.Collections.Generic;

namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE }
}

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }
    /// <summary>
    /// FMOD also has SUSTAINING, STARTING and STOPPING; here an instance is only PLAYING or
    /// STOPPED, and stop ends it at once whatever the STOP_MODE, with no fade-out.
    /// </summary>
    public enum PLAYBACK_STATE { PLAYING, STOPPED }

    internal class InstanceState
    {
        public string path; public bool valid = true, released, paused;
        public PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
        public float volume = 1f, pitch = 1f;
        public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
    }

    public struct EventInstance
    {
        internal InstanceState s;
        bool Ok => s != null && s.valid;
        public bool isValid() => Ok;
        /// <summary>
        /// The state turns PLAYING at once and stays so until stop is called, since nothing plays;
        /// in FMOD an event that runs out reaches STOPPED by itself.
        /// </summary>
        public RESULT start() { if (!Ok) return RESULT.ERR_INVALID_HANDLE; s.state = PLAYBACK_STATE.PLAYING; return RESULT.OK; }
        public RESULT stop(STOP_MODE mode)
        {
            if (!Ok) return RESULT.ERR_INVALID_HANDLE;
            s.state = PLAYBACK_STATE.STOPPED;
            if (s.released) s.valid = false;
            return RESULT.OK;
        }
        // A released instance lives until it stops.
        public RESULT release()
        {
            if (!Ok) return RESULT.ERR_INVALID_HANDLE;
            s.released = true;
            if (s.state == PLAYBACK_STATE.STOPPED) s.valid = false;
            return RESULT.OK;
        }
        public RESULT getPlaybackState(out PLAYBACK_STATE state) { state = Ok ? s.state : PLAYBACK_STATE.STOPPED; return Ok ? RESULT.OK : RESULT.ERR_INVALID_HANDLE; }
        public RESULT setPaused(bool paused) { if (!Ok) return RESULT.ERR_INVALID_HANDLE; s.paused = paused; return RESULT.OK; }
        public RESULT getPaused(out bool paused) { paused = Ok && s.paused; return Ok ? RESULT.OK : RESULT.ERR_INVALID_HANDLE; }
        public RESULT setVolume(float volume) { if (!Ok) return RESULT.ERR_INVALID_HANDLE; s.volume = volume; return RESULT.OK; }
        public RESULT getVolume(out float volume) { volume = Ok ? s.volume : 0f; return Ok ? RESULT.OK : RESULT.ERR_INVALID_HANDLE; }
        public RESULT setPitch(float pitch) { if (!Ok) return RESULT.ERR_INVALID_HANDLE; s.pitch = pitch; return RESULT.OK; }
        public RESULT setParameterValue(string name, float value) { if (!Ok) return RESULT.ERR_INVALID_HANDLE; s.parameters[name] = value; return RESULT.OK; }
        public RESULT setParameterByName(string name, float value) => setParameterValue(name, value);
        /// <summary>
        /// Only a value set earlier through this handle is found; FMOD also returns the default of
        /// any parameter the event defines, which here gives an error and zero.
        /// </summary>
        public RESULT getParameterValue(string name, out float value)
        {
            value = 0f;
            return Ok && s.parameters.TryGetValue(name, out value) ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }
    }

    public struct EventDescription
    {
        static readonly Dictionary<string, List<System.WeakReference<InstanceState>>> live = new Dictionary<string, List<System.WeakReference<InstanceState>>>();
        internal string path;
        public RESULT createInstance(out EventInstance instance)
        {
            instance = new EventInstance { s = new InstanceState { path = path } };
            if (!live.TryGetValue(path ?? "", out var list)) live[path ?? ""] = list = new List<System.WeakReference<InstanceState>>();
            list.RemoveAll(w => !w.TryGetTarget(out var t) || !t.valid);
            list.Add(new System.WeakReference<InstanceState>(instance.s));
            return RESULT.OK;
        }
        internal static List<InstanceState> Live()
        {
            var all = new List<InstanceState>();
            foreach (var list in live.Values) foreach (var w in list) if (w.TryGetTarget(out var t) && t.valid) all.Add(t);
            return all;
        }
        // Stops and frees every instance of this event at once.
        public RESULT releaseAllInstances()
        {
            if (live.TryGetValue(path ?? "", out var list))
                foreach (var w in list) if (w.TryGetTarget(out var t)) { t.state = PLAYBACK_STATE.STOPPED; t.valid = false; }
            list?.Clear();
            return RESULT.OK;
        }
    }

    internal class MixerState { public string path; public bool paused, mute; public float volume = 1f; }

    public struct Bus
    {
        internal MixerState s;
        public RESULT setPaused(bool paused) { if (s == null) return RESULT.ERR_INVALID_HANDLE; s.paused = paused; return RESULT.OK; }
        public RESULT getPaused(out bool paused) { paused = s != null && s.paused; return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK; }
        public RESULT setMute(bool mute) { if (s == null) return RESULT.ERR_INVALID_HANDLE; s.mute = mute; return RESULT.OK; }
        public RESULT getMute(out bool mute) { mute = s != null && s.mute; return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK; }
        // The mixer's routing is the FMOD project's, not here: an event goes through the bus named by its first folder
        // (event:/Music/... through bus:/Music); one whose folder names no bus goes through every bus.
        public RESULT stopAllEvents(STOP_MODE mode)
        {
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            string name = s.path.Substring(s.path.IndexOf('/') + 1);
            foreach (var t in EventDescription.Live())
            {
                var parts = (t.path ?? "").Split('/');
                string folder = parts.Length > 2 ? parts[1] : "";
                if (folder == name || !FMODUnity.RuntimeManager.IsBus("bus:/" + folder)) new EventInstance { s = t }.stop(mode);
            }
            return RESULT.OK;
        }
    }

    public struct VCA
    {
        internal MixerState s;
        public RESULT setVolume(float volume) { if (s == null) return RESULT.ERR_INVALID_HANDLE; s.volume = volume; return RESULT.OK; }
        public RESULT getVolume(out float volume) { volume = s != null ? s.volume : 0f; return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK; }
    }
}
