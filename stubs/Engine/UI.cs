// Stand-in for the Unity engine's UI (UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.UI, TMPro) and its
// canvas, animator and camera components (UnityEngine): components keep their values; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase
    {
        /// <summary>
        /// Holds only listeners added at run time. Unity's UnityEvent also calls persistent
        /// listeners set in the Inspector, and its RemoveAllListeners leaves those in place.
        /// </summary>
        private readonly List<Delegate> calls = new List<Delegate>();

        public void RemoveAllListeners() { calls.Clear(); }

        protected void AddCall(Delegate call)
        {
            if (call != null)
                calls.Add(call);
        }

        protected void RemoveCall(Delegate call) { calls.RemoveAll(c => c.Equals(call)); }

        // A copy: listeners added or removed during an Invoke take effect from the next one.
        protected T[] Calls<T>() { return calls.OfType<T>().ToArray(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke()
        {
            foreach (UnityAction call in Calls<UnityAction>())
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls<UnityAction<T0>>())
                call(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in Calls<UnityAction<T0, T1>>())
                call(arg0, arg1);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem currentValue;
        private GameObject selected;

        /// <summary>The first enabled event system; where there is none, one is made on a new "EventSystem" object.</summary>
        public static EventSystem current
        {
            get
            {
                // With no enabled EventSystem, this stub makes one on a new object. Unity's
                // EventSystem.current gives null instead.
                if (currentValue == null)
                    currentValue = FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
                return currentValue;
            }
            set { currentValue = value; }
        }

        public GameObject firstSelectedGameObject { get; set; }

        public GameObject currentSelectedGameObject { get { return selected; } }

        public bool alreadySelecting { get; private set; }

        private void OnEnable()
        {
            if (currentValue == null)
                currentValue = this;
        }

        private void OnDisable()
        {
            if (currentValue == this)
                currentValue = null;
        }

        private void Start()
        {
            if (selected == null && firstSelectedGameObject != null)
                SetSelectedGameObject(firstSelectedGameObject);
        }

        /// <summary>As the standalone input module: Return submits the selected object.</summary>
        private void Update()
        {
            // Only Return and keypad Enter are read here, and nothing moves the selection. In
            // Unity an input module reads the Submit input, arrow navigation and the pointer, and
            // the event system itself reads no keys.
            if (selected != null && selected.activeInHierarchy && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)))
                Send<ISubmitHandler>(selected, h => h.OnSubmit(new BaseEventData(this)));
        }

        public void SetSelectedGameObject(GameObject selectedObject) { SetSelectedGameObject(selectedObject, new BaseEventData(this)); }

        public void SetSelectedGameObject(GameObject selectedObject, BaseEventData pointer)
        {
            if (alreadySelecting)
            {
                Debug.LogError("Attempting to select " + selectedObject + " while already selecting an object.");
                return;
            }
            alreadySelecting = true;
            try
            {
                if (selectedObject == selected)
                    return;
                Send<IDeselectHandler>(selected, h => h.OnDeselect(pointer));
                selected = selectedObject;
                Send<ISelectHandler>(selected, h => h.OnSelect(pointer));
            }
            finally
            {
                alreadySelecting = false;
            }
        }

        /// <summary>
        /// Always false in this stub, whatever the pointer does. Unity asks the current input
        /// module whether the pointer last hit a UI object.
        /// </summary>
        public bool IsPointerOverGameObject() { return false; }

        public bool IsPointerOverGameObject(int pointerId) { return false; }

        /// <summary>Calls the handler on each active and enabled component of the object that has it, as ExecuteEvents does.</summary>
        internal static void Send<T>(GameObject target, Action<T> call) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy)
                return;
            foreach (T handler in target.GetComponents<T>())
            {
                if (handler is Behaviour b && !b.isActiveAndEnabled)
                    continue;
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    public abstract class AbstractEventData
    {
        public virtual bool used { get; private set; }
        public virtual void Use() { used = true; }
        public virtual void Reset() { used = false; }
    }

    public class BaseEventData : AbstractEventData
    {
        private readonly EventSystem eventSystem;

        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }

        public GameObject selectedObject
        {
            get { return eventSystem.currentSelectedGameObject; }
            set { eventSystem.SetSelectedGameObject(value, this); }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public InputButton button { get; set; }
    }

    public enum MoveDirection { Left, Up, Right, Down, None }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }

        public MoveDirection moveDir { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public class Graphic : UIBehaviour
    {
        private CanvasRenderer canvasRendererValue;

        public virtual Color color { get; set; } = Color.white;

        public virtual Material material { get; set; }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (canvasRendererValue == null)
                    canvasRendererValue = gameObject.GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
                return canvasRendererValue;
            }
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        public Sprite sprite { get; set; }

        public Type type { get; set; }

        public float fillAmount { get; set; } = 1f;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = string.Empty;

        public int fontSize { get; set; } = 14;

        public FontStyle fontStyle { get; set; }

        public TextAnchor alignment { get; set; }
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color selectedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = Color.white,
                    highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
                    pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
                    selectedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
                    disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
                    colorMultiplier = 1f,
                    fadeDuration = 0.1f
                };
            }
        }
    }

    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }

        public static Navigation defaultNavigation { get { return new Navigation { mode = Mode.Automatic }; } }
    }

    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public bool interactable { get; set; } = true;

        public Navigation navigation { get; set; } = Navigation.defaultNavigation;

        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

        public Graphic targetGraphic { get; set; }

        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

        public virtual bool IsInteractable()
        {
            if (!interactable)
                return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                        return false;
                    if (group.ignoreParentGroups)
                        return true;
                }
            }
            return true;
        }

        public virtual void Select()
        {
            if (!EventSystem.current.alreadySelecting)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }

        /// <summary>
        /// Only Explicit navigation gives a neighbour here, and the other modes give null. In Unity
        /// the Automatic, Horizontal and Vertical modes find the nearest suitable Selectable by
        /// position.
        /// </summary>
        private Selectable Explicit(Selectable target) { return navigation.mode == Navigation.Mode.Explicit ? target : null; }

        public virtual Selectable FindSelectableOnUp() { return Explicit(navigation.selectOnUp); }

        public virtual Selectable FindSelectableOnDown() { return Explicit(navigation.selectOnDown); }

        public virtual Selectable FindSelectableOnLeft() { return Explicit(navigation.selectOnLeft); }

        public virtual Selectable FindSelectableOnRight() { return Explicit(navigation.selectOnRight); }

        public virtual void OnMove(AxisEventData eventData)
        {
            Selectable next = eventData.moveDir == MoveDirection.Up ? FindSelectableOnUp()
                : eventData.moveDir == MoveDirection.Down ? FindSelectableOnDown()
                : eventData.moveDir == MoveDirection.Left ? FindSelectableOnLeft()
                : eventData.moveDir == MoveDirection.Right ? FindSelectableOnRight() : null;
            if (next != null && next.IsActive())
            {
                eventData.Use();
                eventData.selectedObject = next.gameObject;
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            if (IsInteractable() && navigation.mode != Navigation.Mode.None)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }

        /// <summary>
        /// Pointer, select and deselect calls change nothing in this stub, and the ColorBlock
        /// colors are only kept. Unity's Selectable tracks pointer and selection state and moves
        /// targetGraphic through the colors of its ColorBlock.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData) { }

        public virtual void OnPointerEnter(PointerEventData eventData) { }

        public virtual void OnPointerExit(PointerEventData eventData) { }

        public virtual void OnSelect(BaseEventData eventData) { }

        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent onClickValue;
        private int onClickOwner;

        public ButtonClickedEvent onClick
        {
            get { return InstanceState.Own(this, ref onClickValue, ref onClickOwner); }
            set { InstanceState.Set(this, ref onClickValue, ref onClickOwner, value); }
        }

        private void Press()
        {
            if (IsActive() && IsInteractable())
                onClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
                Press();
        }

        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        private float maxValueField = 1f;
        private float valueField;
        private SliderEvent onValueChangedValue;
        private int onValueChangedOwner;

        public SliderEvent onValueChanged
        {
            get { return InstanceState.Own(this, ref onValueChangedValue, ref onValueChangedOwner); }
            set { InstanceState.Set(this, ref onValueChangedValue, ref onValueChangedOwner, value); }
        }

        public float maxValue { get { return maxValueField; } set { maxValueField = value; Set(valueField, true); } }

        public virtual float value { get { return valueField; } set { Set(value, true); } }

        public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

        protected virtual void Set(float input, bool sendCallback)
        {
            // The lower bound is fixed at 0 here. Unity's Slider clamps to minValue..maxValue and
            // rounds to whole numbers when wholeNumbers is set. Example: with maxValue 1, setting
            // 1.5 stores 1 and notifies with 1.
            float v = Mathf.Clamp(input, 0f, maxValueField);
            if (v == valueField)
                return;
            valueField = v;
            if (sendCallback)
                onValueChanged.Invoke(v);
        }
    }

    /// <summary>
    /// No option list opens on click or submit in this stub, so a choice is made only through
    /// value. Unity's Dropdown builds and shows its list from its template.
    /// </summary>
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }

            public string text { get; set; }
            public Sprite image { get; set; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        private List<OptionData> optionsValue;
        private int optionsOwner;
        private DropdownEvent onValueChangedValue;
        private int onValueChangedOwner;
        private int valueField;

        public Text captionText { get; set; }

        public Image captionImage { get; set; }

        public List<OptionData> options
        {
            get { return InstanceState.Own(this, ref optionsValue, ref optionsOwner, list => list.Select(o => new OptionData(o.text, o.image)).ToList()); }
            set { InstanceState.Set(this, ref optionsValue, ref optionsOwner, value); RefreshShownValue(); }
        }

        public DropdownEvent onValueChanged
        {
            get { return InstanceState.Own(this, ref onValueChangedValue, ref onValueChangedOwner); }
            set { InstanceState.Set(this, ref onValueChangedValue, ref onValueChangedOwner, value); }
        }

        public int value { get { return valueField; } set { Set(value, true); } }

        public void SetValueWithoutNotify(int input) { Set(input, false); }

        private void Set(int input, bool sendCallback)
        {
            if (options.Count == 0)
                return;
            int v = Mathf.Clamp(input, 0, options.Count - 1);
            if (v == valueField)
                return;
            valueField = v;
            RefreshShownValue();
            if (sendCallback)
                onValueChanged.Invoke(v);
        }

        public void RefreshShownValue()
        {
            OptionData shown = valueField >= 0 && valueField < options.Count ? options[valueField] : null;
            if (captionText != null)
                captionText.text = shown == null ? string.Empty : shown.text ?? string.Empty;
            if (captionImage != null)
            {
                captionImage.sprite = shown?.image;
                captionImage.enabled = captionImage.sprite != null;
            }
        }

        public void AddOptions(List<OptionData> newOptions)
        {
            options.AddRange(newOptions);
            RefreshShownValue();
        }

        public void AddOptions(List<string> newOptions) { AddOptions(newOptions.Select(s => new OptionData(s)).ToList()); }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        private string textField = string.Empty;
        private OnChangeEvent onValueChangedValue;
        private int onValueChangedOwner;
        private SubmitEvent onEndEditValue;
        private int onEndEditOwner;

        public OnChangeEvent onValueChanged
        {
            get { return InstanceState.Own(this, ref onValueChangedValue, ref onValueChangedOwner); }
            set { InstanceState.Set(this, ref onValueChangedValue, ref onValueChangedOwner, value); }
        }

        public SubmitEvent onEndEdit
        {
            get { return InstanceState.Own(this, ref onEndEditValue, ref onEndEditOwner); }
            set { InstanceState.Set(this, ref onEndEditValue, ref onEndEditOwner, value); }
        }

        public Text textComponent { get; set; }

        public Graphic placeholder { get; set; }

        public int characterLimit { get; set; }

        public bool readOnly { get; set; }

        public bool isFocused { get; private set; }

        public string text { get { return textField; } set { SetText(value, true); } }

        private void SetText(string input, bool sendCallback)
        {
            string v = input ?? string.Empty;
            if (characterLimit > 0 && v.Length > characterLimit)
                v = v.Substring(0, characterLimit);
            if (v == textField)
                return;
            textField = v;
            if (textComponent != null)
                textComponent.text = v;
            if (placeholder != null)
                placeholder.enabled = v.Length == 0;
            if (sendCallback)
                onValueChanged.Invoke(v);
        }

        public void ActivateInputField()
        {
            // Only marks the field focused: no typed keys reach text in this stub, so text changes
            // only through its setter. Unity's InputField applies the activation on its next
            // update and then edits text from keyboard input, checked against its content type.
            if (isActiveAndEnabled && IsInteractable())
                isFocused = true;
        }

        /// <summary>Ends the editing: onEndEdit gets the text.</summary>
        public void DeactivateInputField()
        {
            if (!isFocused)
                return;
            isFocused = false;
            onEndEdit.Invoke(textField);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public Vector2 velocity { get; set; }
        /// <summary>
        /// Only stored: content does not move, and nothing scrolls or keeps velocity here. In
        /// Unity, setting it repositions content inside the viewport, and reading it is worked out
        /// from where content lies.
        /// </summary>
        public Vector2 normalizedPosition { get; set; }

        public float verticalNormalizedPosition
        {
            get { return normalizedPosition.y; }
            set { normalizedPosition = new Vector2(normalizedPosition.x, value); }
        }
    }

    public class CanvasScaler : UIBehaviour
    {

        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        /// <summary>
        /// Kept only, and nothing here passes it to a Canvas. Unity's CanvasScaler sets the
        /// canvas's scale factor from its scale mode, using referenceResolution in its Scale With
        /// Screen Size mode.
        /// </summary>
        public float scaleFactor { get; set; } = 1f;
    }

    /// <summary>
    /// Has no effect color or distance and changes no vertices. Unity's Shadow, and Outline after
    /// it, add offset copies of the graphic's vertices.
    /// </summary>
    public class Shadow : UIBehaviour
    {
    }

    public class Outline : Shadow { }
}

namespace TMPro
{
    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512 }

    public enum TextAlignmentOptions { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight, Justified }

    public struct VertexGradient
    {
        public Color topLeft;
        public Color topRight;
        public Color bottomLeft;
        public Color bottomRight;

        public VertexGradient(Color color) { topLeft = topRight = bottomLeft = bottomRight = color; }

        public VertexGradient(Color color0, Color color1, Color color2, Color color3)
        {
            topLeft = color0;
            topRight = color1;
            bottomLeft = color2;
            bottomRight = color3;
        }
    }

    public class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = string.Empty;
        public float fontSize { get; set; } = 36f;
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; }
        public VertexGradient colorGradient { get; set; } = new VertexGradient(Color.white);

        public float alpha
        {
            get { return color.a; }
            set { Color c = color; c.a = value; color = c; }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    /// <summary>
    /// Reference-type state that Instantiate (a member-wise copy) would share between a component and its clone: a
    /// clone, having a new instance id, gets its own (empty, or copied where the scene would have serialized it).
    /// </summary>
    internal static class InstanceState
    {
        internal static T Own<T>(Object self, ref T value, ref int owner, Func<T, T> copy = null) where T : class, new()
        {
            int id = self.GetInstanceID();
            if (owner != id)
            {
                value = value != null && copy != null ? copy(value) : new T();
                owner = id;
            }
            return value;
        }

        internal static void Set<T>(Object self, ref T value, ref int owner, T newValue) where T : class
        {
            value = newValue;
            owner = self.GetInstanceID();
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        /// <summary>The local x and y (the anchors are taken as the parent's pivot).</summary>
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>sizeDelta, widened by the parent's size where the anchors stretch, placed around the pivot.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta;
                if (parent is RectTransform parentRect)
                {
                    Rect p = parentRect.rect;
                    size += Vector2.Scale(anchorMax - anchorMin, new Vector2(p.width, p.height));
                }
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, pivot);
            }
        }

        internal void CopyRectFrom(RectTransform other)
        {
            anchorMin = other.anchorMin;
            anchorMax = other.anchorMax;
            pivot = other.pivot;
            sizeDelta = other.sizeDelta;
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public float scaleFactor { get; set; } = 1f;
    }

    public class CanvasRenderer : Component
    {
        private float alpha = 1f;

        public void SetAlpha(float alpha) { this.alpha = alpha; }

        public float GetAlpha() { return alpha; }
    }

    public class Animator : Behaviour
    {
        private Dictionary<string, object> parametersValue;
        private int parametersOwner;

        private Dictionary<string, object> parameters { get { return InstanceState.Own(this, ref parametersValue, ref parametersOwner); } }

        public float speed { get; set; } = 1f;

        /// <summary>The stand-in's record: the last trigger set and the last state played.</summary>
        public string lastTrigger { get; private set; }

        public string currentState { get; private set; }

        /// <summary>
        /// No controller runs here: a trigger stays set until ResetTrigger, and any name is taken.
        /// Unity's Animator accepts only parameters its controller defines and clears a trigger
        /// when a transition uses it.
        /// </summary>
        public void SetTrigger(string name)
        {
            parameters[name] = true;
            lastTrigger = name;
        }

        public void ResetTrigger(string name) { parameters[name] = false; }

        public void SetFloat(string name, float value) { parameters[name] = value; }

        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }

        /// <summary>
        /// Only records the name: no state or clip plays, and the overloads below ignore their
        /// layer and normalized time. Unity's Animator starts the state on the given layer at that
        /// time.
        /// </summary>
        public void Play(string stateName) { currentState = stateName; }

        public void Play(string stateName, int layer) { currentState = stateName; }

        public void Play(string stateName, int layer, float normalizedTime) { currentState = stateName; }
    }

    [Flags]
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public struct Ray
    {
        private Vector3 directionValue;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            directionValue = direction.normalized;
        }

        public Vector3 origin { get; set; }

        public Vector3 direction { get { return directionValue; } set { directionValue = value.normalized; } }

        public Vector3 GetPoint(float distance) { return origin + directionValue * distance; }
    }

    /// <summary>Draws nothing: each frame its image effects get blank pixels; the view maths (camera looking along its forward) is the engine's.</summary>
    public class Camera : Behaviour
    {
        private float? aspectValue;

        /// <summary>The camera tagged MainCamera; with none, the scene's "Main Camera" (a placeholder where the scene would have held it).</summary>
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")) ?? World.Find("Main Camera")?.GetComponent<Camera>(); }
        }

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public DepthTextureMode depthTextureMode { get; set; }
        public RenderTexture targetTexture { get; set; }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }

        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public float aspect
        {
            get { return aspectValue ?? (pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight); }
            set { aspectValue = value; }
        }

        public void Render() { }

        private static readonly Dictionary<Type, System.Reflection.MethodInfo> imageEffects = new Dictionary<Type, System.Reflection.MethodInfo>();

        /// <summary>Each frame every enabled camera renders blank pixels and passes them through its image effects (OnRenderImage).</summary>
        internal static void RenderAll()
        {
            foreach (Camera camera in FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled))
            {
                foreach (MonoBehaviour effect in camera.GetComponents<MonoBehaviour>().Where(b => b.isActiveAndEnabled))
                {
                    System.Reflection.MethodInfo method;
                    if (!imageEffects.TryGetValue(effect.GetType(), out method))
                    {
                        for (Type t = effect.GetType(); t != null && method == null; t = t.BaseType)
                            method = t.GetMethod("OnRenderImage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, new[] { typeof(RenderTexture), typeof(RenderTexture) }, null);
                        imageEffects[effect.GetType()] = method;
                    }
                    try
                    {
                        method?.Invoke(effect, new object[] { new RenderTexture(camera.pixelWidth, camera.pixelHeight, 24), camera.targetTexture });
                    }
                    catch (System.Reflection.TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException);
                    }
                }
            }
        }

        private float HalfHeight(float distance) { return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeight(position.z);
            var local = new Vector3((position.x * 2f - 1f) * halfHeight * aspect, (position.y * 2f - 1f) * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z); }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 onNearPlane = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(onNearPlane, orthographic ? transform.forward : onNearPlane - transform.position);
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }

        /// <summary>
        /// Allocates nothing and always reports success. Unity's RenderTexture.Create makes the
        /// texture on the graphics device and can fail.
        /// </summary>
        public bool Create() { return true; }
    }
}
