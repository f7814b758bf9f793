// Stand-in for Unity's UnityEngine.UI.InputField (the Unity Editor is not available here).
// Typing one character is `text += c` (Unity appends at the caret, which is at the end).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string m_Text = "";
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        /// <summary>Setting a different text raises onValueChanged.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = (value ?? "").Replace("\0", string.Empty);
                if (m_Text == v)
                    return;
                m_Text = v;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        /// <summary>A click: activates the field, which selects it in the current EventSystem.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
                return;
            ActivateInputField();
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable())
                return;
            EventSystem system = EventSystem.current;
            if (system != null && system.currentSelectedGameObject != gameObject)
                system.SetSelectedGameObject(gameObject);
        }
    }
}
