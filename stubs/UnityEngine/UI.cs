// Stand-in for the Unity engine's UI (not the UI itself): the widgets that the scripts use, drawing
// nothing.
using System;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color32 color;
    }

    public class Image : Component
    {
        public Color32 color;
    }

    public class RawImage : Component
    {
        public Color32 color;
    }

    public class Toggle : Component
    {
        private bool on;
        public Action<bool> onValueChanged;

        // Raises its handler whenever the value changes, also when a script sets it.
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged?.Invoke(value);
            }
        }
    }
}
