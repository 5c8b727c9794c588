// Stand-in for UnityEngine.UI: the parts the game reads and writes, with no drawing.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
        public Color color = Color.white;
    }

    public class Image : Component
    {
        public float fillAmount = 1;
    }

    public class Button : Component
    {
        public class ButtonClickedEvent
        {
            private readonly List<Action> _listeners = new List<Action>();
            public void AddListener(Action call) => _listeners.Add(call);
            public void Invoke() => _listeners.ForEach(l => l());
        }

        public ButtonClickedEvent onClick { get; private set; } = new ButtonClickedEvent();
        internal override void Cloned() => onClick = new ButtonClickedEvent();
    }
}
