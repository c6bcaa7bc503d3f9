// Stand-in for the Unity engine's UI module (UnityEngine): CanvasGroup and RectTransformUtility. Plain math, no rendering.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        float a = 1f;
        public float alpha { get { return a; } set { a = Mathf.Clamp01(value); } }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    /// <summary>Screen space is the world space of the UI: a RectTransform covers its world position plus its rect
    /// scaled by lossyScale (rotation ignored).</summary>
    public sealed class RectTransformUtility
    {
        RectTransformUtility() { }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            if (rect == null) return false;
            Vector3 p = rect.position, s = rect.lossyScale;
            Rect r = rect.rect;
            float x0 = p.x + r.xMin * s.x, x1 = p.x + r.xMax * s.x, y0 = p.y + r.yMin * s.y, y1 = p.y + r.yMax * s.y;
            return screenPoint.x >= Mathf.Min(x0, x1) && screenPoint.x <= Mathf.Max(x0, x1)
                && screenPoint.y >= Mathf.Min(y0, y1) && screenPoint.y <= Mathf.Max(y0, y1);
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (rect == null) return false;
            Vector3 p = rect.position, s = rect.lossyScale;
            localPoint = new Vector2(s.x != 0f ? (screenPoint.x - p.x) / s.x : 0f, s.y != 0f ? (screenPoint.y - p.y) / s.y : 0f);
            return true;
        }
    }
}
