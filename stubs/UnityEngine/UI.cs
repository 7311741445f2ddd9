// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events):
// labels, images, buttons, toggles, sliders and text fields as plain state.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> listeners = new List<Action>();
        public void AddListener(Action call) { listeners.Add(call); }
        public void Invoke() { foreach (Action call in listeners) call(); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        string shown = string.Empty;
        /// <summary>Null shows as empty, as in Unity.</summary>
        public string text { get { return shown; } set { shown = value ?? string.Empty; } }
    }

    public class Image : Graphic
    {
        public Material material;
        public float fillAmount = 1f;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public Image image { get { return GetComponent<Image>(); } }
    }

    public class Button : Selectable
    {
    }

    /// <summary>Setting a new value calls the change listeners, as the Inspector's On Value Changed does.</summary>
    public class Toggle : Selectable
    {
        bool on = true;
        public UnityEvent onValueChanged = new UnityEvent();
        public bool isOn { get { return on; } set { if (on == value) return; on = value; onValueChanged.Invoke(); } }
    }

    public class Slider : Selectable
    {
        float current;
        public UnityEvent onValueChanged = new UnityEvent();
        public float value { get { return current; } set { value = Math.Clamp(value, 0f, 1f); if (current == value) return; current = value; onValueChanged.Invoke(); } }
    }

    public class InputField : Selectable
    {
        public string text = string.Empty;
    }
}
