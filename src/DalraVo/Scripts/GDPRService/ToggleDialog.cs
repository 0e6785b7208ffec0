/*
 * Adds a text and a toggle to BaseDialog. The toggle can be shown, set and read, and an unassigned
 * field makes each call do nothing, with GetToggle returning false.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalraVo.GDPRService
{
    /// <summary>
    /// Dialog with a text and a toggle (the consent switch).
    /// </summary>
    public class ToggleDialog : BaseDialog
    {
        [SerializeField]
        Text contentText;

        [SerializeField]
        Toggle toggle;

        public void SetContent(string content)
        {
            SetText(contentText, content);
        }

        public void ActivateToggle(bool active)
        {
            SetActive(toggle, active);
        }

        public void SetToggle(bool isOn)
        {
            if (toggle != null)
                toggle.isOn = isOn;
        }

        public bool GetToggle()
        {
            return toggle != null && toggle.isOn;
        }
    }
}
