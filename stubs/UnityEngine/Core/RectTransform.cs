// Stands in for UnityEngine.RectTransform: anchors, pivot, size and the anchored position UI layout sets and reads.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        Vector2 anchorLo = new Vector2(0.5f, 0.5f), anchorHi = new Vector2(0.5f, 0.5f), pivotV = new Vector2(0.5f, 0.5f), size = new Vector2(100f, 100f);
        public Vector2 anchorMin { get { return anchorLo; } set { anchorLo = value; } }
        public Vector2 anchorMax { get { return anchorHi; } set { anchorHi = value; } }
        public Vector2 pivot { get { return pivotV; } set { pivotV = value; } }
        public Vector2 sizeDelta { get { return size; } set { size = value; } }
        Vector2 ParentSize() { return parentT is RectTransform p ? new Vector2(p.rect.width, p.rect.height) : Vector2.zero; }
        // The point in the parent's space that anchoredPosition is measured from.
        Vector2 AnchorRef()
        {
            if (!(parentT is RectTransform p)) return Vector2.zero;
            Rect r = p.rect;
            return new Vector2(r.x + r.width * Mathf.Lerp(anchorLo.x, anchorHi.x, pivotV.x), r.y + r.height * Mathf.Lerp(anchorLo.y, anchorHi.y, pivotV.y));
        }
        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorRef(); }
            set { var a = AnchorRef(); localPosition = new Vector3(a.x + value.x, a.y + value.y, localPosition.z); }
        }
        public Vector3 anchoredPosition3D
        {
            get { var a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { anchoredPosition = value; localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
        }
        public Rect rect
        {
            get
            {
                var ps = ParentSize();
                float w = size.x + ps.x * (anchorHi.x - anchorLo.x), h = size.y + ps.y * (anchorHi.y - anchorLo.y);
                return new Rect(-pivotV.x * w, -pivotV.y * h, w, h);
            }
        }
    }
}
