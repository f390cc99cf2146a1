// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events): graphics with
// their state, Button.onClick, InputField text (mirrored into its text component), Slider, Canvas,
// layout components and pointer events. Nothing is drawn; the host delivers clicks.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T>(T arg);
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction a) { listeners.Add(a); }
        public void RemoveListener(UnityAction a) { listeners.Remove(a); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }
    public class UnityEvent<T>
    {
        readonly List<UnityAction<T>> listeners = new List<UnityAction<T>>();
        public void AddListener(UnityAction<T> a) { listeners.Add(a); }
        public void RemoveListener(UnityAction<T> a) { listeners.Remove(a); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T v) { foreach (var l in listeners.ToArray()) l(v); }
    }
}

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public class Canvas : Behaviour { public RenderMode renderMode; public int sortingOrder; public Camera worldCamera; }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
    public class BaseEventData { }
    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        /// <summary>
        /// The event system argument is ignored here.
        /// </summary>
        public PointerEventData(EventSystem es) { }
    }
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData e); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData e); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData e); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData e); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData e); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData e); }
    /// <summary>
    /// Found by search on every read, where Unity keeps the event system that was last enabled.
    /// </summary>
    public class EventSystem : UIBehaviour { public static EventSystem current { get { return FindObjectOfType<EventSystem>(); } } }
}

namespace UnityEngine.UI
{
    public class BaseRaycaster : UIBehaviour { }
    public class GraphicRaycaster : BaseRaycaster { }

    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        Material mat;
        /// <summary>The graphic's own material, or a default one.</summary>
        public Material material { get { return mat ?? (mat = new Material(Shader.Find("UI/Default"))); } set { mat = value; } }
        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
    }
    public class MaskableGraphic : Graphic { }
    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }
    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
        public TextAnchor alignment;
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        public Image image { get { return targetGraphic as Image ?? GetComponent<Image>(); } }
        /// <summary>
        /// The pointer handlers do nothing here, so no colour or sprite transition runs as it would
        /// in Unity's Selectable.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData e) { }
        public virtual void OnPointerUp(PointerEventData e) { }
        public virtual void OnPointerEnter(PointerEventData e) { }
        public virtual void OnPointerExit(PointerEventData e) { }
        public bool IsInteractable() { return interactable && isActiveAndEnabled; }
    }
    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>A click reaches onClick only when the button is active and interactable, as in Unity.</summary>
        public virtual void OnPointerClick(PointerEventData e) { if (IsInteractable()) onClick.Invoke(); }
    }
    public class ToggleGroup : UIBehaviour { }
    public class InputField : Selectable
    {
        string value = "";
        public Text textComponent;
        public int characterLimit;
        public class OnChangeEvent : Events.UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        /// <summary>Cut to characterLimit when one is set; mirrored into textComponent.</summary>
        public string text
        {
            get { return value; }
            set
            {
                var v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                this.value = v;
                if (textComponent) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }
    }
    public class Slider : Selectable
    {
        float current;
        public float minValue, maxValue = 1;
        /// <summary>
        /// Clamps as Unity does, but there is no onValueChanged event and no wholeNumbers rounding.
        /// </summary>
        public float value { get { return current; } set { current = Mathf.Clamp(value, minValue, maxValue); } }
    }
    public class LayoutGroup : UIBehaviour { }
    public class HorizontalOrVerticalLayoutGroup : LayoutGroup { public float spacing; }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit, verticalFit;
    }
}
