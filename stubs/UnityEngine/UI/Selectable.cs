// Stand-in for the Unity engine (not rebuilt here): UI controls whose values the player's `set` changes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        protected virtual void OnDisable() { }
    }

    public class Button : Selectable { }

    public class Toggle : Selectable
    {
        [SerializeField] bool m_IsOn = true;

        /// <summary>
        /// Setting isOn only stores the value here, whereas Unity's Toggle also raises
        /// onValueChanged.
        /// </summary>
        public bool isOn { get => m_IsOn; set => m_IsOn = value; }

        internal override string Show() => m_IsOn ? "true" : "false";

        internal override bool SetFromUser(string value)
        {
            if (!bool.TryParse(value, out bool on)) return false;
            m_IsOn = on;
            return true;
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_Value;

        /// <summary>
        /// Values are always clamped to 0 to 1 here, whereas Unity clamps to the slider's minValue
        /// and maxValue.
        /// </summary>
        public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }

        internal override string Show() => m_Value.ToString(CultureInfo.InvariantCulture);

        internal override bool SetFromUser(string text)
        {
            if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float v)) return false;
            value = v;
            return true;
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;

            public string text { get => m_Text; set => m_Text = value; }

            public OptionData(string text) { m_Text = text; }
        }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;

        public List<OptionData> options => m_Options;

        public int value
        {
            get => m_Value;
            set { if (m_Options.Count > 0) m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1); }
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
        }

        public void AddOptions(List<string> options) => m_Options.AddRange(options.Select(o => new OptionData(o)));

        internal override string Show() => m_Options.Count == 0 ? "no options"
            : string.Join(", ", m_Options.Select((o, i) => i == m_Value ? $"[{i} {o.text}]" : $"{i} {o.text}"));

        internal override bool SetFromUser(string text)
        {
            if (!int.TryParse(text, out int index)) return false;
            value = index;
            return true;
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Password }

        [SerializeField] string m_Text = "";
        [SerializeField] ContentType m_ContentType;

        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public ContentType contentType { get => m_ContentType; set => m_ContentType = value; }

        /// <summary>
        /// The body is empty in this stub, while Unity redraws the field's displayed text.
        /// </summary>
        public void ForceLabelUpdate() { }

        internal override string Show() => m_Text;

        internal override bool SetFromUser(string value)
        {
            m_Text = value;
            return true;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
}
