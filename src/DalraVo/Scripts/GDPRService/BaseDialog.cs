using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DalraVo.GDPRService
{
    /// <summary>
    /// Common part of the GDPR dialogs: a title, a positive and a negative button, and a background that cancels the
    /// dialog when it is cancelable (as does the back key). A tap on a button hides the dialog (while auto hide is on)
    /// and then runs that button's listeners. Hide clears the listeners and puts the dialog back as new.
    /// </summary>
    public abstract class BaseDialog : MonoBehaviour
    {
        [SerializeField]
        protected Text titleText;

        [SerializeField]
        protected Button positiveButton;

        [SerializeField]
        protected Text positiveButtonText;

        [SerializeField]
        protected Button negativeButton;

        [SerializeField]
        protected Text negativeButtonText;

        //Full screen background behind the dialog
        [SerializeField]
        protected Button background;

        protected readonly List<UnityAction> positiveListeners = new List<UnityAction>();
        protected readonly List<UnityAction> negativeListeners = new List<UnityAction>();

        protected bool cancelable = true;
        protected bool autoHide = true;

        /// <summary>
        /// The button delegates capture the list fields themselves, so listeners added after Awake
        /// are still run.
        /// </summary>
        protected virtual void Awake()
        {
            // Each part is optional, so a subclass's prefab may leave any button out.
            if (positiveButton != null)
                positiveButton.onClick.AddListener(delegate { OnButtonClicked(positiveListeners); });
            if (negativeButton != null)
                negativeButton.onClick.AddListener(delegate { OnButtonClicked(negativeListeners); });
            if (background != null)
                background.onClick.AddListener(OnBackgroundClicked);
        }

        /// <summary>
        /// Escape goes through the same checks as a background tap, so it does nothing on a dialog
        /// that is not cancelable.
        /// </summary>
        void Update()
        {
            //Back key
            if (Input.GetKeyDown(KeyCode.Escape))
                OnBackgroundClicked();
        }

        public void SetTitle(string title)
        {
            SetText(titleText, title);
        }

        public void SetPositiveTitle(string title)
        {
            SetText(positiveButtonText, title);
        }

        public void AddOnPositiveListener(UnityAction listener)
        {
            positiveListeners.Add(listener);
        }

        public void SetCancelable(bool cancelable)
        {
            this.cancelable = cancelable;
        }

        public void ActivateNegativeButton(bool active)
        {
            SetActive(negativeButton, active);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            // Listeners and flags are reset before deactivation. A caller that shows the dialog
            // again must set the negative button and cancelable again.
            ResetDialog();
            gameObject.SetActive(false);
        }

        protected virtual void ResetDialog()
        {
            positiveListeners.Clear();
            negativeListeners.Clear();
            cancelable = true;
            autoHide = true;
            // The negative button is hidden by default and has to be turned on for each showing.
            SetActive(negativeButton, false);
        }

        protected virtual void OnCanceled()
        {
            Hide();
        }

        protected void OnButtonClicked(List<UnityAction> listeners)
        {
            //Copy first: hiding clears the listeners, and a listener may set the dialog up again
            UnityAction[] toRun = listeners.ToArray();

            // Hide clears the lists, which is why toRun was copied first. With autoHide off, the
            // dialog stays open and keeps its listeners.
            if (autoHide)
                Hide();

            // Listeners run after the hide, so one of them can set up this same dialog and Show it
            // again without being cleared.
            foreach (UnityAction listener in toRun)
                listener();
        }

        void OnBackgroundClicked()
        {
            // activeInHierarchy also rejects the case where the dialog is active but a parent is
            // not.
            if (cancelable && gameObject.activeInHierarchy)
                OnCanceled();
        }

        protected static void SetText(Text text, string value)
        {
            if (text != null)
                text.text = value;
        }

        protected static void SetActive(Component component, bool active)
        {
            if (component != null)
                component.gameObject.SetActive(active);
        }
    }
}
