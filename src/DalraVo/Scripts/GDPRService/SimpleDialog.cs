using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DalraVo.GDPRService
{
    /// <summary>
    /// Dialog with a title, a text and up to two buttons.
    /// </summary>
    public class SimpleDialog : BaseDialog
    {
        [SerializeField]
        Text contentText;

        public void SetContent(string content)
        {
            SetText(contentText, content);
        }

        public void SetNegativeTitle(string title)
        {
            SetText(negativeButtonText, title);
        }

        /// <summary>
        /// Listeners are only added here; nothing in this class removes them.
        /// </summary>
        public void AddOnNegativeListener(UnityAction listener)
        {
            negativeListeners.Add(listener);
        }
    }
}
