// Stand-in for DOTween's Color2 and shortcut extensions (DO* methods) on Transform, Component, SpriteRenderer, LineRenderer and Material.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public struct Color2
    {
        public Color ca, cb;
        public Color2(Color ca, Color cb) { this.ca = ca; this.cb = cb; }
    }

    public static class ShortcutExtensions
    {
        internal static T On<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        internal static Vector3 Snap(Vector3 v, bool on) { return on ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v; }
        internal static float Snap(float v, bool on) { return on ? (float)Math.Round(v) : v; }
        static float Wrap(float a) { a %= 360f; return a > 180f ? a - 360f : a < -180f ? a + 360f : a; }
        static Vector3 Near(Vector3 s, Vector3 e) { return new Vector3(e.x - Wrap(e.x - s.x), e.y - Wrap(e.y - s.y), e.z - Wrap(e.z - s.z)); }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) { return DOTween.Vector3Tween(() => t.position, v => t.position = Snap(v, snapping), endValue, duration).On(t); }
        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false) { return DOTween.FloatTween(() => t.position.x, x => { Vector3 p = t.position; p.x = Snap(x, snapping); t.position = p; }, endValue, duration).On(t); }
        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) { return DOTween.FloatTween(() => t.position.y, y => { Vector3 p = t.position; p.y = Snap(y, snapping); t.position = p; }, endValue, duration).On(t); }
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) { return DOTween.Vector3Tween(() => t.localPosition, v => t.localPosition = Snap(v, snapping), endValue, duration).On(t); }
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) { return DOTween.FloatTween(() => t.localPosition.x, x => { Vector3 p = t.localPosition; p.x = Snap(x, snapping); t.localPosition = p; }, endValue, duration).On(t); }
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) { return DOTween.FloatTween(() => t.localPosition.y, y => { Vector3 p = t.localPosition; p.y = Snap(y, snapping); t.localPosition = p; }, endValue, duration).On(t); }
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) { return DOTween.Vector3Tween(() => t.localScale, v => t.localScale = v, endValue, duration).On(t); }
        public static Tweener DOScale(this Transform t, float endValue, float duration) { return t.DOScale(new Vector3(endValue, endValue, endValue), duration); }
        public static Tweener DOScaleX(this Transform t, float endValue, float duration) { return DOTween.FloatTween(() => t.localScale.x, x => { Vector3 s = t.localScale; s.x = x; t.localScale = s; }, endValue, duration).On(t); }
        public static Tweener DOScaleY(this Transform t, float endValue, float duration) { return DOTween.FloatTween(() => t.localScale.y, y => { Vector3 s = t.localScale; s.y = y; t.localScale = s; }, endValue, duration).On(t); }

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) { return Rotate(t, endValue, duration, mode, false); }
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) { return Rotate(t, endValue, duration, mode, true); }

        static Tweener Rotate(Transform t, Vector3 end, float duration, RotateMode mode, bool local)
        {
            if (mode == RotateMode.Fast || mode == RotateMode.FastBeyond360)
                return DOTween.Vector3Tween(() => { Vector3 s = local ? t.localEulerAngles : t.eulerAngles; return mode == RotateMode.Fast ? Near(s, end) : s; },
                    v => { if (local) t.localEulerAngles = v; else t.eulerAngles = v; }, end, duration).On(t);
            Quaternion q0 = Quaternion.identity;
            return DOTween.Vector3Tween(() => { q0 = local ? t.localRotation : t.rotation; return Vector3.zero; }, v =>
            {
                Quaternion q = mode == RotateMode.LocalAxisAdd ? q0 * Quaternion.Euler(v) : Quaternion.Euler(v) * q0;
                if (local) t.localRotation = q; else t.rotation = q;
            }, end, duration).On(t);
        }

        // Punch: swings around the start value, shrinking linearly to it by the end.
        internal static float Punch(float u, int vibrato, float elasticity)
        {
            float s = (float)Math.Sin(u * Math.PI * Math.Max(1, vibrato)) * (1f - u);
            return s < 0f ? s * elasticity : s;
        }

        // Shake: circles around the start value on x/y with a radius shrinking linearly to 0.
        internal static Vector3 Shake(float u, float strength, int vibrato)
        {
            double a = u * Math.PI * 2 * Math.Max(1, vibrato);
            return new Vector3((float)Math.Sin(a), (float)Math.Cos(a * 0.7), 0f) * (strength * (1f - u));
        }

        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 s0 = Vector3.one;
            return DOTween.FloatTween(() => { s0 = t.localScale; return 0f; }, u => t.localScale = s0 + punch * Punch(u, vibrato, elasticity), 1f, duration).SetEase(Ease.Linear).On(t);
        }

        /// <summary>
        /// The randomness argument is ignored: the offset traces the same sine and cosine path
        /// every time, where DOTween shakes in random directions.
        /// </summary>
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false)
        {
            Vector3 p0 = Vector3.zero;
            return DOTween.FloatTween(() => { p0 = t.localPosition; return 0f; }, u => t.localPosition = Snap(p0 + Shake(u, strength, vibrato), snapping), 1f, duration).SetEase(Ease.Linear).On(t);
        }

        public static int DOKill(this Component c, bool complete = false) { return DOTween.Kill(c, complete); }
        public static int DOPause(this Component c) { return DOTween.ForTarget(c, t => t.SetPlaying(false)); }
        public static int DOPlay(this Component c) { return DOTween.ForTarget(c, t => t.SetPlaying(true)); }

        public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration) { return DOTween.ColorTween(() => r.color, c => r.color = c, endValue, duration).On(r); }
        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration) { return DOTween.FloatTween(() => r.color.a, a => { Color c = r.color; c.a = a; r.color = c; }, endValue, duration).On(r); }
        public static Tweener DOColor(this LineRenderer l, Color2 startValue, Color2 endValue, float duration)
        {
            return DOTween.FloatTween(() => 0f, u => { l.startColor = DOTween.LerpColor(startValue.ca, endValue.ca, u); l.endColor = DOTween.LerpColor(startValue.cb, endValue.cb, u); }, 1f, duration).On(l);
        }
        public static Tweener DOColor(this Material m, Color endValue, float duration) { return DOTween.ColorTween(() => m.color, c => m.color = c, endValue, duration).On(m); }
        public static Tweener DOColor(this Material m, Color endValue, string property, float duration) { return DOTween.ColorTween(() => m.GetColor(property), c => m.SetColor(property, c), endValue, duration).On(m); }
    }
}
