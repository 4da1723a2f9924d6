// Stand-in for Unity's UI (uGUI): texts, images, buttons, toggles and groups, sliders and input fields holding their values and firing their events.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Image : MaskableGraphic
    {
        float fill = 1f;

        public Sprite sprite;

        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        // A tap: the listeners run when the button is interactable.
        public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Only interactable is checked here; Unity's Button also ignores the click when the
            // button is not active and enabled or when the pointer button is not the left one.
            if (interactable)
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        bool on;
        ToggleGroup toggleGroup;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get { return toggleGroup; }
            set
            {
                toggleGroup?.toggles.Remove(this);
                toggleGroup = value;
                value?.toggles.Add(this);
                if (on && value != null)
                {
                    value.NotifyToggleOn(this);
                }
            }
        }

        public bool isOn
        {
            get { return on; }
            set { Set(value); }
        }

        // A cloned toggle joins its group's list here.
        void OnEnable()
        {
            if (toggleGroup != null && !toggleGroup.toggles.Contains(this))
            {
                toggleGroup.toggles.Add(this);
            }
        }

        // In an active group that may not be left empty, the last active toggle on stays on; turning one on turns the others off.
        void Set(bool value)
        {
            if (on == value)
            {
                return;
            }
            on = value;
            if (toggleGroup != null && toggleGroup.isActiveAndEnabled && isActiveAndEnabled
                && (on || (!toggleGroup.AnyTogglesOn() && !toggleGroup.allowSwitchOff)))
            {
                on = true;
                toggleGroup.NotifyToggleOn(this);
            }
            onValueChanged.Invoke(on);
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();

        public bool allowSwitchOff;

        // Shown again with none on, the group turns its first active toggle on.
        void OnEnable()
        {
            Toggle first = toggles.Find(t => t.enabled && t.gameObject.activeInHierarchy);
            if (!allowSwitchOff && !AnyTogglesOn() && first != null)
            {
                first.isOn = true;
            }
        }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in toggles.ToArray())
            {
                if (other != toggle)
                {
                    other.isOn = false;
                }
            }
        }

        public bool AnyTogglesOn() { return toggles.Exists(t => t.isOn); }

        public IEnumerable<Toggle> ActiveToggles() { return toggles.FindAll(t => t.isOn); }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        float current;

        public float minValue;
        public float maxValue = 1f;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get { return current; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v != current)
                {
                    current = v;
                    onValueChanged.Invoke(v);
                }
            }
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        public class OnChangeEvent : UnityEvent<string>
        {
        }

        string current = "";

        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get { return current; }
            set
            {
                string v = value ?? "";
                if (v != current)
                {
                    current = v;
                    onValueChanged.Invoke(v);
                }
            }
        }
    }
}
