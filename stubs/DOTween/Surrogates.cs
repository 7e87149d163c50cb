// Stand-in for DOTween's surrogate vector wrappers (DG.Tweening.Core.Surrogates) and the DOTween.To overloads taking them.
using DG.Tweening.Core;
using DG.Tweening.Core.Surrogates;
using UnityEngine;

namespace DG.Tweening.Core.Surrogates
{
    public struct Vector2Wrapper
    {
        public Vector2 value;
        public Vector2Wrapper(Vector2 value) { this.value = value; }
        public static implicit operator Vector2(Vector2Wrapper v) { return v.value; }
        public static implicit operator Vector2Wrapper(Vector2 v) { return new Vector2Wrapper(v); }
    }

    public struct Vector3Wrapper
    {
        public Vector3 value;
        public Vector3Wrapper(Vector3 value) { this.value = value; }
        public static implicit operator Vector3(Vector3Wrapper v) { return v.value; }
        public static implicit operator Vector3Wrapper(Vector3 v) { return new Vector3Wrapper(v); }
    }
}

namespace DG.Tweening
{
    public static partial class DOTween
    {
        public static Tweener To(DOGetter<Vector2Wrapper> getter, DOSetter<Vector2Wrapper> setter, Vector2 endValue, float duration) { return Vector2Tween(() => getter(), x => setter(x), endValue, duration); }
        public static Tweener To(DOGetter<Vector3Wrapper> getter, DOSetter<Vector3Wrapper> setter, Vector3 endValue, float duration) { return Vector3Tween(() => getter(), x => setter(x), endValue, duration); }
    }
}
