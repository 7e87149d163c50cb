// Stands in for Unity's Animator and legacy Animation components: they keep the values set on them and animate nothing.
using System.Collections.Generic;
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;
        /// <summary>
        /// The body is empty, so nothing is evaluated or advanced. Unity's Animator.Update
        /// evaluates the animator over deltaTime.
        /// </summary>
        public void Update(float deltaTime) { }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class AnimationState
    {
        internal bool playing;
        public string name { get; internal set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float length { get; internal set; }
    }

    // A clip with no data has length 0, so a played state ends at once.
    public class Animation : Behaviour
    {
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationClip clip { get; set; }
        /// <summary>
        /// Reading any non-null name creates a state for it, so no non-null name ever gives null.
        /// Unity's Animation gives null for a name that has no clip.
        /// </summary>
        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (name == null) return null;
                if (!states.TryGetValue(name, out s))
                    states[name] = s = new AnimationState { name = name, length = clip != null && clip.name == name ? clip.length : 0f };
                return s;
            }
        }
        public bool isPlaying { get { foreach (var s in states.Values) if (s.playing && s.time < s.length) return true; return false; } }
        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string name)
        {
            foreach (var s in states.Values) s.playing = false;
            var st = this[name];
            if (st == null) return false;
            st.playing = true;
            return true;
        }
        /// <summary>
        /// fadeLength is ignored and the switch is immediate. Unity blends the states over
        /// fadeLength seconds.
        /// </summary>
        public void CrossFade(string name, float fadeLength) { Play(name); }
        public void Stop() { foreach (var s in states.Values) { s.playing = false; s.time = 0f; } }
        public void Rewind() { foreach (var s in states.Values) s.time = 0f; }
        public void Sample() { }
    }
}
