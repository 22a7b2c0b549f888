// Stand-in for Unity's Canvas, CanvasRenderer and RectTransform (the Unity engine is not here): canvases and UI rects hold their layout values and compute rects and hits from them; nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
    }

    // The colour a UI graphic is tinted with (CrossFadeColor/CrossFadeAlpha drive it).
    public class CanvasRenderer : Component
    {
        Color _color = Color.white;

        public Color GetColor() => _color;
        public void SetColor(Color color) => _color = color;
        public float GetAlpha() => _color.a;
        public void SetAlpha(float alpha) => _color.a = alpha;
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        Vector2 ParentSize => parent is RectTransform p ? p.rect.size : Vector2.zero;

        // Local rect around the pivot: sizeDelta plus the part of the parent spanned by the anchors.
        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta + Vector2.Scale(ParentSize, anchorMax - anchorMin);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        // Where the anchors put the pivot in the parent's space (the origin without a RectTransform parent).
        Vector2 AnchorReference
        {
            get
            {
                if (!(parent is RectTransform p)) return Vector2.zero;
                Rect pr = p.rect;
                return pr.min + Vector2.Scale(pr.size, anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot));
            }
        }

        // The pivot's position relative to the anchors; localPosition x/y carry it.
        public Vector2 anchoredPosition
        {
            get => (Vector2)localPosition - AnchorReference;
            set
            {
                Vector2 p = AnchorReference + value;
                localPosition = new Vector3(p.x, p.y, localPosition.z);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 delta = sizeDelta;
            delta[i] = size - ParentSize[i] * (anchorMax[i] - anchorMin[i]);
            sizeDelta = delta;
        }
    }

    public static class RectTransformUtility
    {
        // cam is null for a screen-space overlay canvas, whose world units are screen pixels.
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 world = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            Vector3 local = rect.InverseTransformPoint(world);
            return rect.rect.Contains(new Vector2(local.x, local.y));
        }
    }
}
