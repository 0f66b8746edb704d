/*
 * A UI text that cycles through the values of one PlayerPrefs setting. Start keeps the label's
 * original text as a prefix and shows the stored value after it. If PrefKey has no value yet,
 * StartValue is stored first. A click or submit moves to the next entry of Options, wrapping
 * around, then saves it and refreshes the label.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using CreativeSpore;

namespace CreativeSpore.GhostMansion.UI
{
    public class ConfigOption : MonoBehaviour, ISubmitHandler, IPointerDownHandler {
        public string PrefKey;
        public List<string> Options = new List<string>(){"On", "Off"};
        public string StartValue = "On";

        private string m_baseText;
        private Text m_text;

        void Start ()
        {
            m_text = GetComponent<Text>();
            // Taken once before UpdateText runs, so the value is not appended onto an earlier
            // value.
            m_baseText = m_text.text;
            UpdateText();
        }

        private void UpdateText()
        {
            if (!PlayerPrefs.HasKey(PrefKey))
            {
                PlayerPrefs.SetString(PrefKey, StartValue);
            }
            m_text.text = m_baseText + PlayerPrefs.GetString(PrefKey);             
        }

        private void SetNextOption()
        {
            // A stored value missing from Options gives -1, which moves to the first option; with
            // On/Off, "Off" at index 1 becomes 2 % 2 = 0, "On".
            int index = Options.IndexOf(PlayerPrefs.GetString(PrefKey));
            index++;
            index %= Options.Count;
            PlayerPrefs.SetString(PrefKey, Options[index]);
            UpdateText();
        }
        public void OnPointerDown(PointerEventData eventData)
        {
            SetNextOption();
        }

        public void OnSubmit(BaseEventData eventData)
        {
            SetNextOption();
        }
    }
}
