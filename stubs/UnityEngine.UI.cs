// Stand-in for Unity's UI components and UnityEvent, as the game's scripts and the Game scene use
// them: no drawing, only the state that a player would see and the buttons' listeners.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class RawImage : Component
    {
        public Texture texture;
    }

    /// <summary>
    /// The value is kept between minValue and maxValue.
    /// </summary>
    public class Slider : Component
    {
        public float minValue;
        public float maxValue = 1;
        private float current;

        public float value
        {
            get => current;
            set => current = Math.Clamp(value, minValue, maxValue);
        }
    }

    public class Button : Component
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private UnityAction listeners;

        public void AddListener(UnityAction call)
        {
            listeners += call;
        }

        public void Invoke()
        {
            listeners?.Invoke();
        }
    }
}
