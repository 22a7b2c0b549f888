using UnityEngine;

namespace ZenriVex
{
    /// <summary>Size of a UI element's rectangle (its RectTransform's sizeDelta).</summary>
    public static class PImageSizeExtensions
    {
        public static Vector2 GetImageSize(this Transform tr)
        {
            return ((RectTransform)tr).sizeDelta;
        }

        public static void SetImageWidth(this Transform tr, float width)
        {
            RectTransform rt = (RectTransform)tr;
            rt.sizeDelta = new Vector2(width, rt.sizeDelta.y);
        }

        public static void SetImageHeight(this Transform tr, float height)
        {
            RectTransform rt = (RectTransform)tr;
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, height);
        }
    }
}
