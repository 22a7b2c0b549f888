// Stand-in for Unity's UI graphics and layout components (UnityEngine.UI; the Unity engine is not here): Graphic, Image, RawImage, Text, Shadow/Outline, GridLayoutGroup, ScrollRect hold their values; colour cross-fades run over time on the CanvasRenderer; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform => transform as RectTransform;
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();

        public Canvas canvas => GetComponentInParent<Canvas>();

        Color _from, _to;
        float _elapsed, _duration;
        bool _fading, _unscaled;

        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) =>
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);

        // Tweens the CanvasRenderer colour to targetColor over duration seconds (at once when 0 or
        // inactive); useRGB / useAlpha pick which channels move.
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            if (!useRGB && !useAlpha) return;
            Color current = canvasRenderer.GetColor();
            if (!useRGB) targetColor = new Color(current.r, current.g, current.b, targetColor.a);
            if (!useAlpha) targetColor.a = current.a;
            _fading = false;
            if (duration <= 0f || !gameObject.activeInHierarchy)
            {
                canvasRenderer.SetColor(targetColor);
                return;
            }
            _from = current;
            _to = targetColor;
            _elapsed = 0f;
            _duration = duration;
            _unscaled = ignoreTimeScale;
            _fading = true;
        }

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) =>
            CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);

        void Update()
        {
            if (!_fading) return;
            _elapsed += _unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            float t = Mathf.Clamp01(_elapsed / _duration);
            canvasRenderer.SetColor(Color.Lerp(_from, _to, t));
            _fading = t < 1f;
        }

        // As in Unity, a fade stops where it is when the graphic is disabled.
        protected override void OnDisable()
        {
            _fading = false;
            base.OnDisable();
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        Sprite _overrideSprite;

        public Sprite sprite { get; set; }

        // The sprite shown: the override when set, else sprite.
        public Sprite overrideSprite
        {
            get => _overrideSprite != null ? _overrideSprite : sprite;
            set => _overrideSprite = value;
        }

        // Sizes the rect to the shown sprite's pixels (at the canvas' 100 reference pixels per unit).
        public void SetNativeSize()
        {
            Sprite s = overrideSprite;
            if (s == null) return;
            float scale = 100f / s.pixelsPerUnit;
            RectTransform rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(s.rect.width * scale, s.rect.height * scale);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        string _text = "";

        public string text { get => _text; set => _text = value ?? ""; }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; } = FontStyle.Normal;
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow
    {
    }

    public class GridLayoutGroup : UIBehaviour
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; } = Vector2.zero;
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
    }
}
