// Stand-in for Unity's selectable UI controls (UnityEngine.UI Selectable, Button, Toggle, Slider, InputField, ColorBlock; the Unity engine is not here): pointer and selection state tint the target graphic; a click invokes Button.onClick.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color(1f, 1f, 1f, 1f),
            highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
            pressedColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 1f),
            disabledColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 0.5019608f),
            colorMultiplier = 1f,
            fadeDuration = 0.1f
        };
    }

    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        ColorBlock _colors = ColorBlock.defaultColorBlock;
        Graphic _targetGraphic;
        bool _interactable = true;
        bool _pointerInside, _hasSelection;

        public ColorBlock colors { get => _colors; set { _colors = value; Transition(false); } }
        public Graphic targetGraphic { get => _targetGraphic; set { _targetGraphic = value; Transition(true); } }
        public Image image { get => _targetGraphic as Image; set => targetGraphic = value; }

        // Turning it off drops the EventSystem's selection if it is this object.
        public bool interactable
        {
            get => _interactable;
            set
            {
                if (_interactable == value) return;
                _interactable = value;
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
                Transition(false);
            }
        }

        /// <summary>
        /// Only the flag counts here, while Unity also returns false when a parent CanvasGroup
        /// blocks interaction.
        /// </summary>
        public virtual bool IsInteractable() => _interactable;

        protected override void Awake()
        {
            if (_targetGraphic == null) _targetGraphic = GetComponent<Graphic>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Transition(true);
        }

        protected override void OnDisable()
        {
            _pointerInside = _hasSelection = false;
            base.OnDisable();
        }

        // Colour tint: disabled, highlighted (pointer over or selected) or normal.
        void Transition(bool instant)
        {
            if (!IsActive() || _targetGraphic == null) return;
            // pressedColor is never chosen, as no pointer-down state is kept, unlike Unity, which
            // tints pressed controls with it.
            Color c = !IsInteractable() ? _colors.disabledColor
                : _pointerInside || _hasSelection ? _colors.highlightedColor
                : _colors.normalColor;
            _targetGraphic.CrossFadeColor(c * _colors.colorMultiplier, instant ? 0f : _colors.fadeDuration, true, true);
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            _pointerInside = true;
            Transition(false);
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            _pointerInside = false;
            Transition(false);
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            _hasSelection = true;
            Transition(false);
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            _hasSelection = false;
            Transition(false);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => _onClick; set => _onClick = value; }

        void Press()
        {
            if (IsActive() && IsInteractable()) _onClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) Press();
        }
    }

    public class Toggle : Selectable
    {
        /// <summary>
        /// A plain value: setting it fires no event and changes no graphic, unlike Unity, which
        /// invokes onValueChanged.
        /// </summary>
        public bool isOn { get; set; }
    }

    public class Slider : Selectable
    {
        float _maxValue = 1f, _value;

        /// <summary>
        /// value is clamped to a fixed 0..maxValue and fires no event, unlike Unity, which uses
        /// minValue and invokes onValueChanged.
        /// </summary>
        public float maxValue { get => _maxValue; set { _maxValue = value; this.value = _value; } }

        // Kept within 0..maxValue.
        public float value { get => _value; set => _value = Mathf.Clamp(value, 0f, _maxValue); }
    }

    public class InputField : Selectable
    {
        string _text = "";

        public string text { get => _text; set => _text = value ?? ""; }
    }
}
