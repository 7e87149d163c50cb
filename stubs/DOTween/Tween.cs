// Stand-in for DOTween's Tween, Tweener and Sequence: timing, delay, loops, eases, direction and callbacks.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        public float timeScale = 1f;
        public bool isBackwards;
        internal object target;
        internal float delay, delayLeft, duration, time;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled, speedBased, active = true, playing = true, started, complete;
        internal Sequence parent;
        internal TweenCallback onPlay, onStepComplete, onComplete;

        protected Tween() { DOTween.Add(this); }

        internal float Full { get { return duration <= 0f ? 0f : loops < 0 ? float.PositiveInfinity : duration * loops; } }
        internal float Span { get { return delay + (loops < 0 ? duration : Full); } }

        internal virtual void Startup() { }
        internal abstract void Render(float u, int loop);

        internal void Step(float dt)
        {
            if (!active || !playing || parent != null) return;
            if (target is UnityEngine.Object o && o == null) { Kill(false); return; }
            dt *= timeScale;
            if (isBackwards) { Goto(time - dt); if (time <= 0f) playing = false; return; }
            if (delayLeft > 0f) { delayLeft -= dt; if (delayLeft > 0f) return; dt = -delayLeft; delayLeft = 0f; }
            Goto(time + dt);
        }

        internal void Goto(float t)
        {
            if (t < 0f) { if (!started) return; t = 0f; }
            if (!started) { started = true; Startup(); onPlay?.Invoke(); }
            float full = Full, d = duration, t0 = time;
            if (t > full) t = full;
            time = t;
            if (d > 0f && t > t0)
                for (int b = (int)(t0 / d) + 1, n = 0; b * d <= t && (loops < 0 || b < loops) && n < 1000; b++, n++)
                {
                    Show(b - 1, 1f);
                    onStepComplete?.Invoke();
                    if (!active) return;
                    if (loopType == LoopType.Restart) Show(b, 0f);
                }
            int k; float u;
            if (d <= 0f || t >= full) { k = Math.Max(loops, 1) - 1; u = 1f; }
            else { k = (int)(t / d); u = (t - k * d) / d; }
            Show(k, u);
            if (t >= full && !complete && (loops >= 0 || d <= 0f)) Finish();
            else if (t < full) complete = false;
        }

        void Show(int k, float u) { Render(loopType == LoopType.Yoyo && (k & 1) == 1 ? 1f - u : u, k); }

        void Finish()
        {
            complete = true;
            onStepComplete?.Invoke();
            onComplete?.Invoke();
            if (parent != null) return;
            // A finished top-level tween is always killed, matching DOTween's default autoKill;
            // there is no SetAutoKill here to keep it alive for replay.
            Kill(false);
        }

        internal void DoComplete()
        {
            if (!active || complete) return;
            if (loops >= 0) { delayLeft = 0f; isBackwards = false; Goto(Full); return; }
            if (!started) { started = true; Startup(); }
            Show(0, 1f);
            Finish();
        }

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete) DoComplete();
            active = false; playing = false;
        }

        internal void SetPlaying(bool on)
        {
            if (!active || playing == on) return;
            playing = on;
            if (on && started) onPlay?.Invoke();
        }
    }

    public abstract class Tweener : Tween { }

    internal sealed class ValueTweener<T> : Tweener
    {
        readonly DOGetter<T> get; readonly DOSetter<T> set;
        readonly Func<T, T, float, T> lerp; readonly Func<T, T, float> dist;
        T start, end;

        internal ValueTweener(DOGetter<T> get, DOSetter<T> set, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, float> dist)
        {
            this.get = get; this.set = set; this.end = end; this.duration = duration; this.lerp = lerp; this.dist = dist;
        }

        internal override void Startup()
        {
            start = get();
            if (speedBased) duration = duration > 0f ? dist(start, end) / duration : 0f;
        }

        internal override void Render(float u, int loop) { set(lerp(start, end, Easing.Eval(ease, u))); }
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        float lastAt, pos = -1f;

        internal Sequence() { ease = Ease.Linear; }

        /// <summary>
        /// Only Append, Join and AppendInterval exist here; DOTween's Sequence also has Insert,
        /// Prepend and AppendCallback.
        /// </summary>
        public Sequence Append(Tween t) { return Add(duration, t); }
        public Sequence Join(Tween t) { return Add(lastAt, t); }
        public Sequence AppendInterval(float interval) { duration += interval; return this; }

        Sequence Add(float at, Tween t)
        {
            t.parent = this; t.playing = false;
            items.Add(new KeyValuePair<float, Tween>(at, t));
            lastAt = at;
            duration = Math.Max(duration, at + t.Span);
            return this;
        }

        internal override void Render(float u, int loop)
        {
            float to = Easing.Eval(ease, u) * duration;
            if (to >= pos)
                foreach (var it in items)
                {
                    Tween t = it.Value;
                    if (t.active && to >= it.Key && !t.complete) t.Goto(to - it.Key - t.delay);
                }
            else
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    Tween t = items[i].Value;
                    if (t.active && t.started && to < items[i].Key + t.Span) t.Goto(Math.Max(0f, to - items[i].Key - t.delay));
                }
            pos = to;
        }
    }

    internal sealed class TweenWait : System.Collections.IEnumerator
    {
        readonly Tween t;
        internal TweenWait(Tween t) { this.t = t; }
        public object Current { get { return null; } }
        public bool MoveNext() { return t.active && !t.complete; }
        public void Reset() { }
    }

    public static partial class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static Runner runner;

        sealed class Runner : MonoBehaviour
        {
            void Update() { DOTween.Update(Time.deltaTime, Time.unscaledDeltaTime); }
        }

        internal static void Add(Tween t)
        {
            if (runner == null)
            {
                if (!ReferenceEquals(runner, null)) Clear();
                GameObject go = new GameObject("[DOTween]");
                runner = go.AddComponent<Runner>();
                UnityEngine.Object.DontDestroyOnLoad(go);
            }
            tweens.Add(t);
        }

        internal static void Update(float dt, float unscaledDt)
        {
            foreach (Tween t in tweens.ToArray())
            {
                try { t.Step(t.unscaled ? unscaledDt : dt); }
                catch (Exception e) { Debug.LogWarning("DOTween: tween killed after an error: " + e); t.Kill(false); }
            }
            tweens.RemoveAll(t => !t.active || t.parent != null);
        }

        internal static int ForTarget(object targetOrId, Action<Tween> act)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
                if (t.active && t.parent == null && ReferenceEquals(t.target, targetOrId)) { act(t); n++; }
            return n;
        }

        public static int Kill(object targetOrId, bool complete = false) { return ForTarget(targetOrId, t => t.Kill(complete)); }

        /// <summary>
        /// The destroy argument is ignored and the runner object stays; DOTween destroys its own
        /// GameObject when destroy is true.
        /// </summary>
        public static void Clear(bool destroy = false)
        {
            foreach (Tween t in tweens) { t.active = false; t.playing = false; }
            tweens.Clear();
        }

        public static Sequence Sequence() { return new Sequence(); }

        static float LerpFloat(float a, float b, float t) { return a + (b - a) * t; }
        internal static Tweener FloatTween(DOGetter<float> g, DOSetter<float> s, float end, float d) { return new ValueTweener<float>(g, s, end, d, LerpFloat, (a, b) => Math.Abs(b - a)); }
        internal static Tweener Vector2Tween(DOGetter<Vector2> g, DOSetter<Vector2> s, Vector2 end, float d) { return new ValueTweener<Vector2>(g, s, end, d, (a, b, t) => new Vector2(LerpFloat(a.x, b.x, t), LerpFloat(a.y, b.y, t)), (a, b) => (b - a).magnitude); }
        internal static Tweener Vector3Tween(DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float d) { return new ValueTweener<Vector3>(g, s, end, d, Vector3.LerpUnclamped, (a, b) => (b - a).magnitude); }
        internal static Color LerpColor(Color a, Color b, float t) { return new Color(LerpFloat(a.r, b.r, t), LerpFloat(a.g, b.g, t), LerpFloat(a.b, b.b, t), LerpFloat(a.a, b.a, t)); }
        internal static Tweener ColorTween(DOGetter<Color> g, DOSetter<Color> s, Color end, float d) { return new ValueTweener<Color>(g, s, end, d, LerpColor, (a, b) => 0f); }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) { return FloatTween(getter, setter, endValue, duration); }
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) { return Vector3Tween(getter, setter, endValue, duration); }
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) { return ColorTween(getter, setter, endValue, duration); }
    }
}
