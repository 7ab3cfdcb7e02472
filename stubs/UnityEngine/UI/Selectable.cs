// Stand-in for UnityEngine.UI selectables (Selectable, Button, Toggle, ToggleGroup, Slider, Scrollbar, InputField, Dropdown, ScrollRect) of the Unity engine.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color disabledColor;
        public float colorMultiplier;
        public float fadeDuration;

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = new Color(1f, 1f, 1f, 1f),
                    highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
                    pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
                    disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
                    colorMultiplier = 1f,
                    fadeDuration = 0.1f
                };
            }
        }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        /// <summary>
        /// Unity also offers SpriteSwap and Animation transitions, which this enum lacks.
        /// </summary>
        public enum Transition { None, ColorTint }

        ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        bool m_Interactable = true;
        Graphic m_TargetGraphic;
        [NonSerialized] bool m_Pointer, m_Down;

        public Transition transition { get; set; } = Transition.ColorTint;
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; ApplyState(); } }
        public bool interactable { get { return m_Interactable; } set { if (m_Interactable == value) return; m_Interactable = value; ApplyState(); } }

        /// <summary>
        /// This returns only the local flag, whereas Unity also returns false when a parent
        /// CanvasGroup blocks interaction.
        /// </summary>
        public virtual bool IsInteractable() { return m_Interactable; }

        protected override void Awake() { if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>(); }
        protected override void OnEnable() { ApplyState(); }
        protected override void OnDisable() { m_Pointer = m_Down = false; ApplyState(); }

        void ApplyState()
        {
            if (transition != Transition.ColorTint || m_TargetGraphic == null) return;
            // The tint is set at once, whereas Unity cross-fades the graphic's color over
            // fadeDuration, which this stub ignores.
            Color c = !IsInteractable() ? m_Colors.disabledColor : m_Down ? m_Colors.pressedColor : m_Pointer ? m_Colors.highlightedColor : m_Colors.normalColor;
            m_TargetGraphic.canvasRenderer.SetColor(c * m_Colors.colorMultiplier);
        }

        protected bool IsLeft(PointerEventData e) { return e == null || e.button == PointerEventData.InputButton.Left; }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (!IsLeft(eventData)) return;
            if (IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            m_Down = true; ApplyState();
        }
        public virtual void OnPointerUp(PointerEventData eventData) { if (!IsLeft(eventData)) return; m_Down = false; ApplyState(); }
        public virtual void OnPointerEnter(PointerEventData eventData) { m_Pointer = true; ApplyState(); }
        public virtual void OnPointerExit(PointerEventData eventData) { m_Pointer = false; ApplyState(); }
        public virtual void OnSelect(BaseEventData eventData) { ApplyState(); }
        public virtual void OnDeselect(BaseEventData eventData) { ApplyState(); }

        public virtual void Select()
        {
            if (EventSystem.current != null && !EventSystem.current.alreadySelecting) EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    /// <summary>
    /// Only a left click invokes onClick, whereas Unity's button also fires on a submit event from
    /// keyboard or gamepad.
    /// </summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsLeft(eventData) && IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        bool m_IsOn;
        ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public Graphic graphic;

        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null && IsActive())
                {
                    m_Group.RegisterToggle(this);
                    if (m_IsOn) m_Group.NotifyToggleOn(this);
                }
            }
        }

        internal void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this, sendCallback);
            }
            // The checkmark's alpha jumps at once, whereas Unity can fade it depending on the
            // toggle's toggleTransition setting.
            if (graphic != null) graphic.canvasRenderer.SetAlpha(m_IsOn ? 1f : 0f);
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Group != null) m_Group.RegisterToggle(this);
        }

        protected override void OnDisable()
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
            base.OnDisable();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsLeft(eventData) && IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [NonSerialized] readonly List<Toggle> m_Toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }

        internal void RegisterToggle(Toggle t) { if (!m_Toggles.Contains(t)) m_Toggles.Add(t); }
        internal void UnregisterToggle(Toggle t) { m_Toggles.Remove(t); }

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            // A toggle not registered in this group is accepted without a check, whereas Unity
            // throws an ArgumentException for it.
            foreach (var t in m_Toggles.ToArray()) if (t != toggle) t.Set(false, sendCallback);
        }

        public bool AnyTogglesOn() { return m_Toggles.Exists(t => t != null && t.isOn); }
    }

    public class Slider : Selectable, IDragHandler
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        float m_Min, m_Max = 1f, m_Value;
        /// <summary>
        /// Nothing here sets this flag, so it stays false, whereas Unity exposes it as the public
        /// wholeNumbers property.
        /// </summary>
        bool m_WholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue { get { return m_Min; } set { m_Min = value; Set(m_Value, true); } }
        public float maxValue { get { return m_Max; } set { m_Max = value; Set(m_Value, true); } }
        public virtual float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value, true); } }
        public float normalizedValue
        {
            get { return Mathf.Approximately(m_Min, m_Max) ? 0f : Mathf.InverseLerp(m_Min, m_Max, value); }
            set { this.value = Mathf.Lerp(m_Min, m_Max, value); }
        }

        protected virtual void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_Min, m_Max), Mathf.Max(m_Min, m_Max));
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }

        void UpdateDrag(PointerEventData e)
        {
            var rt = transform as RectTransform;
            Vector2 local;
            if (rt == null || rt.rect.width <= 0f || !RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, e.position, e.pressEventCamera, out local)) return;
            // The pointer's x position is always mapped across the full width, whereas Unity's
            // slider honours its direction setting and drags relative to the handle; this stub
            // also moves no fill or handle graphics.
            normalizedValue = Mathf.Clamp01((local.x - rt.rect.xMin) / rt.rect.width);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!IsLeft(eventData) || !IsActive() || !IsInteractable()) return;
            base.OnPointerDown(eventData);
            UpdateDrag(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (IsLeft(eventData) && IsActive() && IsInteractable()) UpdateDrag(eventData);
        }
    }

    public class Scrollbar : Selectable, IDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        float m_Value;
        public ScrollEvent onValueChanged = new ScrollEvent();
        public Direction direction { get; set; }
        public float value { get { return m_Value; } set { Set(value, true); } }

        void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp01(input);
            if (v == m_Value) return;
            m_Value = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!IsLeft(eventData) || !IsActive() || !IsInteractable()) return;
            base.OnPointerDown(eventData);
            OnDrag(eventData);
        }

        public virtual void OnDrag(PointerEventData e)
        {
            var rt = transform as RectTransform;
            Vector2 local;
            if (!IsLeft(e) || !IsActive() || !IsInteractable() || rt == null) return;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, e.position, e.pressEventCamera, out local)) return;
            Rect r = rt.rect;
            bool vertical = direction == Direction.BottomToTop || direction == Direction.TopToBottom;
            float len = vertical ? r.height : r.width;
            if (len <= 0f) return;
            // The pointer is mapped across the whole bar, whereas Unity's scrollbar drags relative
            // to its handle and also accounts for size and numberOfSteps, which this stub lacks.
            float t = Mathf.Clamp01(vertical ? (local.y - r.yMin) / len : (local.x - r.xMin) / len);
            value = direction == Direction.RightToLeft || direction == Direction.TopToBottom ? 1f - t : t;
        }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        string m_Text = "";
        ContentType m_ContentType;
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public Text textComponent;
        public int characterLimit;
        public bool isFocused { get; private set; }

        public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; SetText(m_Text, false); } }

        public string text { get { return m_Text; } set { SetText(value, true); } }

        void SetText(string input, bool sendCallback)
        {
            string v = Validate(input ?? "");
            if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
            bool changed = v != m_Text;
            m_Text = v;
            if (textComponent != null)
                textComponent.text = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin ? new string('*', v.Length) : v;
            if (changed && sendCallback) onValueChanged.Invoke(m_Text);
        }

        string Validate(string s)
        {
            var sb = new StringBuilder();
            foreach (char c in s)
            {
                switch (m_ContentType)
                {
                    case ContentType.IntegerNumber:
                    case ContentType.Pin:
                        if (char.IsDigit(c) || (c == '-' && sb.Length == 0 && m_ContentType == ContentType.IntegerNumber)) sb.Append(c);
                        break;
                    case ContentType.DecimalNumber:
                        if (char.IsDigit(c) || (c == '-' && sb.Length == 0) || (c == '.' && sb.ToString().IndexOf('.') < 0)) sb.Append(c);
                        break;
                    case ContentType.Alphanumeric:
                        if (char.IsLetterOrDigit(c)) sb.Append(c);
                        break;
                    // Name, EmailAddress and the other remaining types pass every character
                    // through here, whereas Unity also filters characters for Name and
                    // EmailAddress.
                    default:
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            isFocused = true;
        }

        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsLeft(eventData)) ActivateInputField(); }

        /// <summary>
        /// Only Enter is watched here, so the text changes only through the text property, whereas
        /// Unity's field also takes typed keyboard input while focused.
        /// </summary>
        void Update()
        {
            if (isFocused && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))) DeactivateInputField();
        }
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        List<OptionData> m_Options = new List<OptionData>();
        int m_Value;
        public DropdownEvent onValueChanged = new DropdownEvent();
        public Text captionText;

        public List<OptionData> options { get { return m_Options; } set { m_Options = value ?? new List<OptionData>(); RefreshShownValue(); } }

        public int value { get { return m_Value; } set { Set(value, true); } }

        void Set(int input, bool sendCallback)
        {
            if (input == m_Value || m_Options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, m_Options.Count - 1);
            RefreshShownValue();
            if (sendCallback) onValueChanged.Invoke(m_Value);
        }

        public void RefreshShownValue()
        {
            OptionData d = m_Options.Count > 0 ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)] : null;
            if (captionText != null) captionText.text = d != null && d.text != null ? d.text : "";
        }

        public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }

        /// <summary>
        /// This does nothing here, whereas a click in Unity opens the dropdown's option list.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        [NonSerialized] Vector2 m_PointerStart, m_ContentStart;

        RectTransform ViewRect { get { return viewport != null ? viewport : transform as RectTransform; } }

        void Bounds(out Rect view, out Rect cont)
        {
            view = ViewRect.rect;
            var corners = new Vector3[4];
            content.GetWorldCorners(corners);
            Vector3 a = ViewRect.InverseTransformPoint(corners[0]), b = ViewRect.InverseTransformPoint(corners[2]);
            cont = Rect.MinMaxRect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
        }

        float GetNormalized(int axis)
        {
            if (content == null) return 0f;
            Rect view, cont;
            Bounds(out view, out cont);
            float vMin = axis == 0 ? view.xMin : view.yMin, cMin = axis == 0 ? cont.xMin : cont.yMin;
            float hidden = (axis == 0 ? cont.width - view.width : cont.height - view.height);
            if (hidden <= 0f) return vMin > cMin ? 1f : 0f;
            return (vMin - cMin) / hidden;
        }

        void SetNormalized(float value, int axis, bool notify = true)
        {
            if (content == null) return;
            Rect view, cont;
            Bounds(out view, out cont);
            float vMin = axis == 0 ? view.xMin : view.yMin, cMin = axis == 0 ? cont.xMin : cont.yMin;
            float hidden = (axis == 0 ? cont.width - view.width : cont.height - view.height);
            float offset = vMin - value * hidden - cMin;
            if (Mathf.Abs(offset) < 0.01f) return;
            Vector2 p = content.anchoredPosition;
            if (axis == 0) p.x += offset; else p.y += offset;
            content.anchoredPosition = p;
            if (notify) onValueChanged.Invoke(normalizedPosition);
        }

        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }
        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }

        public virtual void OnBeginDrag(PointerEventData e)
        {
            if (content == null || !IsActive()) return;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(ViewRect, e.position, e.pressEventCamera, out m_PointerStart);
            m_ContentStart = content.anchoredPosition;
        }

        public virtual void OnDrag(PointerEventData e)
        {
            Vector2 local;
            if (content == null || !IsActive() || !RectTransformUtility.ScreenPointToLocalPointInRectangle(ViewRect, e.position, e.pressEventCamera, out local)) return;
            Vector2 d = local - m_PointerStart;
            Vector2 p = m_ContentStart + new Vector2(horizontal ? d.x : 0f, vertical ? d.y : 0f);
            if (p == content.anchoredPosition) return;
            content.anchoredPosition = p;
            // Each drag clamps the content inside the view, as with Unity's Clamped movement type,
            // whereas Unity defaults to Elastic movement and also scrolls with the mouse wheel.
            float h = Mathf.Clamp01(horizontalNormalizedPosition), v = Mathf.Clamp01(verticalNormalizedPosition);
            if (horizontal) SetNormalized(h, 0, false);
            if (vertical) SetNormalized(v, 1, false);
            onValueChanged.Invoke(normalizedPosition);
        }

        /// <summary>
        /// This does nothing here, whereas Unity's scroll rect can keep moving with inertia after
        /// the drag ends.
        /// </summary>
        public virtual void OnEndDrag(PointerEventData e) { }
    }
}
