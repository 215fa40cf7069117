// Stand-in for the Unity engine's UI widgets and events: widgets hold their values and draw
// nothing; events call their listeners.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = string.Empty;
    }

    public class InputField : Behaviour
    {
        string value = string.Empty;

        public string text
        {
            get { return value; }
            set { this.value = value ?? string.Empty; }
        }

        // There is no event system here, so a field counts as focused while it is active and enabled.
        public bool isFocused { get { return isActiveAndEnabled; } }

        public void MoveTextEnd(bool shift) { }
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (var listener in listeners.ToArray()) listener();
        }
    }
}
