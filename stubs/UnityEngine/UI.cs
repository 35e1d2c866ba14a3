// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction), UnityEngine.EventSystems (UIBehaviour,
// EventTrigger) and UnityEngine.UI (Graphic, Image, Text, Selectable, Button). Nothing is drawn; the state is kept.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke()
        {
            foreach (var call in calls.ToArray()) Engine.Guard(() => call());
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (var call in calls.ToArray()) Engine.Guard(() => call(arg0));
        }
    }
}

namespace UnityEngine.EventSystems
{
    // UI objects always carry a RectTransform.
    [RequireComponent(typeof(RectTransform))]
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
    }

    public class BaseEventData
    {
    }

    public enum EventTriggerType { PointerDown, PointerUp, PointerClick }

    public class EventTrigger : MonoBehaviour
    {
        public List<Entry> triggers = new List<Entry>();

        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        float fill = 1;
        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp01(value); }
        }
    }

    public class Text : Graphic
    {
    }

    public struct ColorBlock
    {
        public Color disabledColor { get; set; }
        /// <summary>
        /// Only disabledColor is set; Unity's default block also sets the normal, highlighted,
        /// pressed and selected colours, the colour multiplier and the fade duration.
        /// </summary>
        public static ColorBlock defaultColorBlock => new ColorBlock { disabledColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0.5019608f) };
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition { None, ColorTint }

        Graphic target;
        public bool interactable { get; set; } = true;
        public Transition transition { get; set; } = Transition.ColorTint;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

        // The target graphic; like the editor's default, the Image on the same object.
        public Image image
        {
            get { if (target is null) target = GetComponent<Graphic>(); return target as Image; }
            set { target = value; }
        }

        /// <summary>
        /// Unity's version also returns false when a parent CanvasGroup blocks interaction; here
        /// only the interactable flag counts.
        /// </summary>
        public virtual bool IsInteractable() => interactable;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
}
