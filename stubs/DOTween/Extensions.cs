// Stand-in for DOTween's TweenSettingsExtensions (Set*/On* chaining) and TweenExtensions (control and queries).
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = t.delayLeft = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { t.speedBased = isSpeedBased; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { t.onPlay = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        public static void Kill(Tween t, bool complete = false) { t.Kill(complete); }
        public static T Pause<T>(this T t) where T : Tween { t.SetPlaying(false); return t; }
        public static void TogglePause(this Tween t) { t.SetPlaying(!t.playing); }
        public static void Flip(this Tween t) { if (t.active) t.isBackwards = !t.isBackwards; }
        public static bool IsPlaying(this Tween t) { return t.active && t.playing; }
        /// <summary>
        /// Returns a plain IEnumerator to yield in a coroutine, where DOTween returns a
        /// YieldInstruction; it finishes once the tween is killed or complete.
        /// </summary>
        public static System.Collections.IEnumerator WaitForCompletion(this Tween t) { return new TweenWait(t); }
    }
}
