// Stand-in for Unity's UnityEngine.UI and UnityEngine.EventSystems: only the members the game calls, doing plainly what Unity does; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem current_;

        public static EventSystem current
        {
            get
            {
                // Creates an EventSystem on first use, whereas Unity's current gives null when
                // none exists.
                if (!current_)
                {
                    current_ = new GameObject("EventSystem", null, false).AddComponent<EventSystem>();
                }
                return current_;
            }
        }

        /// <summary>
        /// Always false in this stub, whereas Unity raycasts the pointer against the UI.
        /// </summary>
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        string m_Text = "";

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }

        public FontStyle fontStyle { get; set; }
        public int fontSize { get; set; } = 14;
    }

    public class Selectable : UIBehaviour
    {
        bool m_Interactable = true;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        // As Unity: also false under an enabled CanvasGroup that is not interactable.
        public virtual bool IsInteractable()
        {
            // Walks every ancestor, unlike Unity, which stops at a CanvasGroup that has
            // ignoreParentGroups set.
            for (Transform t = transform; t is not null; t = t.par)
            {
                CanvasGroup g = t.go.GetComponent<CanvasGroup>();
                if (g is not null && g.enabled && !g.interactable)
                {
                    return false;
                }
            }
            return m_Interactable;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        float m_MinValue, m_MaxValue = 1f, m_Value;
        SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public float minValue
        {
            get => m_MinValue;
            set
            {
                m_MinValue = value;
                Set(m_Value);
            }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                m_MaxValue = value;
                Set(m_Value);
            }
        }

        public virtual float value
        {
            get => m_Value;
            set => Set(value);
        }

        void Set(float v)
        {
            v = Mathf.Clamp(v, m_MinValue, m_MaxValue);
            if (v != m_Value)
            {
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_IsOn;
        ToggleGroup m_Group;

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group?.toggles.Remove(this);
                m_Group = value;
                m_Group?.toggles.Add(this);
            }
        }

        // As Unity: turning a toggle of a group on turns the group's others off first.
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                // There is no allowSwitchOff check, so a grouped toggle can be turned off and
                // leave none on; Unity refuses that unless the group allows switching off.
                if (m_IsOn != value)
                {
                    m_IsOn = value;
                    if (value && m_Group)
                    {
                        foreach (Toggle other in m_Group.toggles)
                        {
                            if (other != this)
                            {
                                other.isOn = false;
                            }
                        }
                    }
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
    }

    public class Dropdown : Selectable
    {
        public class DropdownEvent : UnityEvent<int>
        {
        }

        int m_Value;
        DropdownEvent m_OnValueChanged = new DropdownEvent();

        public DropdownEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public int value
        {
            get => m_Value;
            set
            {
                // There is no clamp to the option count here, unlike Unity, which clamps the value
                // to its options.
                if (m_Value != value)
                {
                    m_Value = value;
                    m_OnValueChanged.Invoke(value);
                }
            }
        }
    }

    // A Text's preferred size is about 10 px a character and 20 px a line; anything else keeps its rect.
    public static class LayoutUtility
    {
        public static float GetPreferredWidth(RectTransform rect)
        {
            Text t = rect.GetComponent<Text>();
            if (t is null)
            {
                return rect.rect.width;
            }
            int longest = 0;
            foreach (string line in t.text.Split('\n'))
            {
                longest = Mathf.Max(longest, line.Length);
            }
            return longest * 10f;
        }

        public static float GetPreferredHeight(RectTransform rect)
        {
            Text t = rect.GetComponent<Text>();
            return t is null ? rect.rect.height : t.text.Split('\n').Length * 20f;
        }
    }
}
