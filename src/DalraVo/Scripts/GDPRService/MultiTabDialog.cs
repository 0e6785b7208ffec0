/*
 * Extends BaseDialog with tab pages, a neutral third button and a close button, all wired once in
 * Awake. Selecting a tab shows only that tab's page. The close button and cancelling (the
 * background or back key, through OnCanceled) both go through Close, which copies the close
 * listeners, hides the dialog and then runs them. Hide calls ResetDialog, which also clears the
 * neutral and close listeners, so every listener must be added again each time the dialog is set
 * up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DalraVo.GDPRService
{
    /// <summary>
    /// Dialog with tabs (a tab button and a text page each), three buttons and a close button.
    /// The close button, and cancelling, run the close listeners.
    /// </summary>
    public class MultiTabDialog : BaseDialog
    {
        [SerializeField]
        Button[] tabButtons;

        [SerializeField]
        Text[] tabTitleTexts;

        //One page per tab, shown when its tab is selected
        [SerializeField]
        Text[] tabContentTexts;

        [SerializeField]
        Button neutralButton;

        [SerializeField]
        Text neutralButtonText;

        [SerializeField]
        Button closeButton;

        readonly List<UnityAction> neutralListeners = new List<UnityAction>();
        readonly List<UnityAction> closeListeners = new List<UnityAction>();

        protected override void Awake()
        {
            base.Awake();

            if (neutralButton != null)
                neutralButton.onClick.AddListener(delegate { OnButtonClicked(neutralListeners); });
            if (closeButton != null)
                closeButton.onClick.AddListener(Close);

            if (tabButtons != null)
            {
                for (int i = 0; i < tabButtons.Length; i++)
                {
                    // Each delegate needs its own copy of the index; the loop variable i is shared
                    // by all iterations and would read Length when clicked.
                    int tab = i;
                    if (tabButtons[i] != null)
                        tabButtons[i].onClick.AddListener(delegate { SelectTab(tab); });
                }
            }
        }

        /// <summary>
        /// Opens the first tab.
        /// </summary>
        public void Initialize()
        {
            // Hides every page but the first; with no pages assigned it does nothing.
            SelectTab(0);
        }

        public void SetContent(int tab, string content)
        {
            // An index outside the page array is ignored without an error.
            if (tabContentTexts != null && tab >= 0 && tab < tabContentTexts.Length)
                SetText(tabContentTexts[tab], content);
        }

        public void SetTabTitle(int tab, string title)
        {
            if (tabTitleTexts != null && tab >= 0 && tab < tabTitleTexts.Length)
                SetText(tabTitleTexts[tab], title);
        }

        public void SetNegativeTitle(string title)
        {
            SetText(negativeButtonText, title);
        }

        public void SetNeutralTitle(string title)
        {
            SetText(neutralButtonText, title);
        }

        public void AddOnNegativeListener(UnityAction listener)
        {
            negativeListeners.Add(listener);
        }

        public void AddOnNeutralListener(UnityAction listener)
        {
            neutralListeners.Add(listener);
        }

        public void AddOnCloseListener(UnityAction listener)
        {
            closeListeners.Add(listener);
        }

        public void SetAutoHide(bool autoHide)
        {
            this.autoHide = autoHide;
        }

        public void ActivateNeutralButton(bool active)
        {
            SetActive(neutralButton, active);
        }

        /// <summary>
        /// After a reset the neutral button is shown again, while the base hides the negative
        /// button.
        /// </summary>
        protected override void ResetDialog()
        {
            base.ResetDialog();
            neutralListeners.Clear();
            closeListeners.Clear();
            SetActive(neutralButton, true);
        }

        protected override void OnCanceled()
        {
            // Cancelling runs the close listeners, not just Hide; the base only calls this while
            // cancelable and active.
            Close();
        }

        void Close()
        {
            // Copied first because Hide clears closeListeners. Unlike OnButtonClicked, this always
            // hides, whatever autoHide says.
            UnityAction[] toRun = closeListeners.ToArray();
            Hide();

            foreach (UnityAction listener in toRun)
                listener();
        }

        void SelectTab(int tab)
        {
            if (tabContentTexts == null)
                return;

            // With 3 pages, SelectTab(1) turns pages 0 and 2 off and page 1 on; an index out of
            // range, such as 5, turns every page off.
            for (int i = 0; i < tabContentTexts.Length; i++)
                SetActive(tabContentTexts[i], i == tab);
        }
    }
}
