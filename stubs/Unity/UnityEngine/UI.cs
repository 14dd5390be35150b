// Stand-in for UnityEngine.UI (uGUI): the components' state and events, no drawing.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour { public Color color = Color.white; }
    public class Text : Graphic { public string text = ""; }
    public class Image : Graphic { public Sprite sprite; }
    public class RawImage : Graphic { public Texture texture; }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        /// <summary>
        /// The image is always the object's own Image and is read-only here, whereas Unity's image
        /// is the target graphic cast to Image and can be set.
        /// </summary>
        public Image image => GetComponent<Image>();
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged { get; } = new SliderEvent();
        public float minValue, maxValue = 1;
        float current;
        public float value
        {
            get => current;
            set
            {
                value = Mathf.Clamp(value, minValue, maxValue);
                if (value == current) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged { get; } = new ToggleEvent();
        ToggleGroup toggleGroup;
        bool on;
        public ToggleGroup group
        {
            get => toggleGroup;
            set { toggleGroup?.toggles.Remove(this); toggleGroup = value; value?.toggles.Add(this); }
        }
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                if (!value && group != null && !group.allowSwitchOff && !group.toggles.Any(t => t != this && t.on)) return;
                on = value;
                if (value && group != null)
                    foreach (var other in group.toggles.ToArray()) if (other != this) other.isOn = false;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff;
        public IEnumerable<Toggle> ActiveToggles() => toggles.Where(t => t && t.isOn);
    }

    public class ScrollRect : MonoBehaviour { public RectTransform content; }
}

namespace UnityEngine.UI.Extensions
{
    /// <summary>Named by a using only.</summary>
    public static class Placeholder { }
}
