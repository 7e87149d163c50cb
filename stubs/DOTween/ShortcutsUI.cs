// Stand-in for DOTween's UI shortcut extensions (DO* methods) on RectTransform, Image and Text.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensionsUI
    {
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Vector2Tween(() => t.anchoredPosition, v => t.anchoredPosition = new Vector2(ShortcutExtensions.Snap(v.x, snapping), ShortcutExtensions.Snap(v.y, snapping)), endValue, duration).On(t);
        }
        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false)
        {
            return DOTween.FloatTween(() => t.anchoredPosition.x, x => { Vector2 p = t.anchoredPosition; p.x = ShortcutExtensions.Snap(x, snapping); t.anchoredPosition = p; }, endValue, duration).On(t);
        }
        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Vector2Tween(() => t.sizeDelta, v => t.sizeDelta = new Vector2(ShortcutExtensions.Snap(v.x, snapping), ShortcutExtensions.Snap(v.y, snapping)), endValue, duration).On(t);
        }
        /// <summary>
        /// As with DOShakePosition here, randomness is ignored and the path repeats exactly, unlike
        /// DOTween's random shake.
        /// </summary>
        public static Tweener DOShakeAnchorPos(this RectTransform t, float duration, float strength = 100f, int vibrato = 10, float randomness = 90f, bool snapping = false)
        {
            Vector2 p0 = Vector2.zero;
            return DOTween.FloatTween(() => { p0 = t.anchoredPosition; return 0f; }, u =>
            {
                Vector3 s = ShortcutExtensions.Shake(u, strength, vibrato);
                t.anchoredPosition = new Vector2(ShortcutExtensions.Snap(p0.x + s.x, snapping), ShortcutExtensions.Snap(p0.y + s.y, snapping));
            }, 1f, duration).SetEase(Ease.Linear).On(t);
        }

        public static Tweener DOColor(this Image i, Color endValue, float duration) { return DOTween.ColorTween(() => i.color, c => i.color = c, endValue, duration).On(i); }
        public static Tweener DOColor(this Text x, Color endValue, float duration) { return DOTween.ColorTween(() => x.color, c => x.color = c, endValue, duration).On(x); }
    }
}
