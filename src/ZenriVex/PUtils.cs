using UnityEngine;
using UnityEngine.UI;

namespace ZenriVex
{
    /// <summary>
    /// Helpers of the prototype UI kit: image fades and RectTransform sizes.
    /// </summary>
    public static class PUtils
    {
        /// <summary>
        /// Sets the image's alpha to from, then fades it to to over duration seconds.
        /// </summary>
        public static void CrossFadeAlphaImages(Image img, float from, float to, float duration)
        {
            img.canvasRenderer.SetAlpha(from);
            img.CrossFadeAlpha(to, duration, false);
        }

        public static void SetImageSize(this Transform tr, Vector2 size)
        {
            ((RectTransform)tr).sizeDelta = size;
        }

        public static Vector2 GetImageSize(this Transform tr)
        {
            return ((RectTransform)tr).sizeDelta;
        }

        public static void SetImageWidth(this Transform tr, float w)
        {
            var rt = (RectTransform)tr;
            rt.sizeDelta = new Vector2(w, rt.sizeDelta.y);
        }

        public static void SetImageHeight(this Transform tr, float h)
        {
            var rt = (RectTransform)tr;
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, h);
        }
    }
}
