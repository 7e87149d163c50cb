// Stand-in for FMOD's Unity integration (FMODUnity): RuntimeManager and the EventRef attribute; no sound.
using System;
using System.Collections.Generic;
using FMOD.Studio;

namespace FMODUnity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute { }

    public static class RuntimeManager
    {
        static readonly Dictionary<string, MixerState> mixers = new Dictionary<string, MixerState>();
        static MixerState Mixer(string path)
        {
            if (!mixers.TryGetValue(path, out var m)) mixers[path] = m = new MixerState { path = path };
            return m;
        }
        internal static bool IsBus(string path) => mixers.ContainsKey(path);
        /// <summary>
        /// Any path yields a description here, while FMODUnity throws EventNotFoundException for an
        /// event the loaded banks lack.
        /// </summary>
        public static EventDescription GetEventDescription(string path) => new EventDescription { path = path };
        public static EventInstance CreateInstance(string path)
        {
            GetEventDescription(path).createInstance(out var instance);
            return instance;
        }
        public static Bus GetBus(string path) => new Bus { s = Mixer(path) };
        public static VCA GetVCA(string path) => new VCA { s = Mixer(path) };
    }
}
