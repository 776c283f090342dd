// Plain stand-in of the Unity engine's UI: Text and Button.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public delegate void UnityAction();

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            readonly List<UnityAction> listeners = new List<UnityAction>();
            public void AddListener(UnityAction call) => listeners.Add(call);
            public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
        }

        internal override void OnCloned() => onClick = new ButtonClickedEvent();
    }
}

namespace UnityEngine.SceneManagement
{
    // The scripts name this namespace in a using directive and call nothing in it.
    public static class SceneManager { }
}
