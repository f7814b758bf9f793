// Stand-in for Unity's UnityEngine.UI.Dropdown (the Unity Editor is not available here).
// Choosing an option is setting `value`.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        private List<OptionData> m_Options = new List<OptionData>();
        private int m_Value;
        private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get { return m_Options; }
            set { m_Options = value ?? new List<OptionData>(); }
        }

        /// <summary>Index of the chosen option; a new value (clamped to the options) raises onValueChanged.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0)
                    return;
                m_Value = Math.Max(0, Math.Min(value, m_Options.Count - 1));
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        public DropdownEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
        }

        public void AddOptions(List<string> options)
        {
            foreach (string o in options)
                m_Options.Add(new OptionData(o));
        }

        public void AddOptions(List<OptionData> options)
        {
            m_Options.AddRange(options);
        }

        /// <summary>
        /// Unity redraws the caption text and image from the chosen option here, but this stub has
        /// no caption, so the method does nothing.
        /// </summary>
        public void RefreshShownValue()
        {
        }
    }
}
