using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DalraVo.GDPRService
{
    /// <summary>
    /// Dialog with a text and an input field (the email of a data request).
    /// </summary>
    public class FormDialog : BaseDialog
    {
        [SerializeField]
        Text contentText;

        [SerializeField]
        InputField inputField;

        public void SetContent(string content)
        {
            SetText(contentText, content);
        }

        public void SetNegativeTitle(string title)
        {
            SetText(negativeButtonText, title);
        }

        public void AddOnNegativeListener(UnityAction listener)
        {
            negativeListeners.Add(listener);
        }

        public string GetData()
        {
            return inputField != null ? inputField.text : string.Empty;
        }

        public void Clear()
        {
            if (inputField != null)
                inputField.text = string.Empty;
        }
    }
}
