// Stands in for Unity's canvas types (Canvas, CanvasGroup, CanvasRenderer) and UnityEngine.UI.GraphicRaycaster.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
    }

    public sealed class CanvasRenderer : Component
    {
        Color m_Color = Color.white;
        public void SetColor(Color color) { m_Color = color; }
        public Color GetColor() { return m_Color; }
    }
}

namespace UnityEngine.UI
{
    public class GraphicRaycaster : MonoBehaviour
    {
        /// <summary>
        /// Lists the active raycast-target graphics under this canvas whose rect holds the screen point, topmost
        /// (last in hierarchy order) first. A canvas with a worldCamera is hit in that camera's world space,
        /// one without reads rects as screen pixels (overlay).
        /// </summary>
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas canvas = GetComponent<Canvas>();
            Camera cam = canvas != null ? canvas.worldCamera : null;
            Vector3 point = cam != null ? cam.ScreenToWorldPoint(eventData.position) : (Vector3)eventData.position;
            Graphic[] graphics = GetComponentsInChildren<Graphic>();
            for (int i = graphics.Length - 1; i >= 0; i--)
            {
                Graphic g = graphics[i];
                RectTransform rt = g.rectTransform;
                if (!g.isActiveAndEnabled || !g.raycastTarget || rt == null) continue;
                Vector3 scale = rt.lossyScale, pos = rt.position;
                Rect r = rt.rect;
                float x = (point.x - pos.x) / scale.x, y = (point.y - pos.y) / scale.y;
                if (x >= r.xMin && x <= r.xMax && y >= r.yMin && y <= r.yMax)
                    resultAppendList.Add(new RaycastResult { gameObject = g.gameObject });
            }
        }
    }
}
