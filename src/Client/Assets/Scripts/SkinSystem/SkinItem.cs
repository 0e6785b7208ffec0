/*
 * Drives one skin card in the skin store: it loads its settings from the shared skin store by
 * skinIndex, fills in the sprites and name, then sets itself up according to the skin type.
 * Multiple-variant skins cycle through sprite sets, shareable skins unlock after a social page is
 * opened, and condition skins show progress toward a target with optional watch-ad and try
 * buttons. Initialize must run before the card is used; it calls SetData and then AssingButtons
 * once, guarded by a flag. The unlock state is stored in PlayerPrefs under a key built from the
 * skin name. Selection is read live from the store's SelectedSkinIndex, and clicks raise one
 * static event that is shared by every card.
 */
using UnityEngine;
using UnityEngine.UI;
using Stores;
using TMPro;
using System.Collections;


public class SkinItem : MonoBehaviour
{
    /// <summary>
    /// Static, so a single subscriber list covers every SkinItem instance; handlers receive the
    /// index of the card that raised it.
    /// </summary>
    public delegate void SkinItemAction(int skinIndex);
    public static event SkinItemAction OnSkinItemSelected;

    /// <summary>
    /// Raises OnSkinItemSelected with this card's index; the null check means a click with no
    /// subscribers does nothing instead of throwing.
    /// </summary>
    public void FireItemSelectEvent()
    {
        if (OnSkinItemSelected != null)
        {
            OnSkinItemSelected(skinIndex);
        }
    }

    public enum SkinSeason
    {
        Classic, EasterEvent, HalloweenEvent, WinterEvent
    }

    //All Skins
    public SkinSeason skinSeason;
    /// <summary>
    /// Copied from skinData in SetData; SelectItem and DeselectItem branch on this copy, while the
    /// other methods read skinData.skinType directly.
    /// </summary>
    [HideInInspector] public SkinType skinType;
    public TextMeshProUGUI itemName;
    public Button selectButton;
    public Image itemImage, hand1Image, hand2Image;
    public Image SkinBack;
    public Sprite defaultSkinBackSprite;
    public Sprite SelectedSkinBackSprite;
    public Image[] CardHolderPieces;
    public GameObject lockImage;
    /// <summary>
    /// Filled from skinData.watchAgainHourLimit in SetData.
    /// </summary>
    [HideInInspector] public double timeLimit;

    public GameObject selectedPanel;
    public GameObject selectedButton;
    /// <summary>
    /// Used to index SkinStore.skins and compared with SkinStoreManager's SelectedSkinIndex, so it
    /// must be a valid index into that array.
    /// </summary>
    public int skinIndex; // Must be same with skin index
    public bool isNew;
    public bool showFirstScreen;
    public GameObject newBanner;

    /// <summary>
    /// PlayerPrefs key is "Skin_" followed by the skin's name, so the unlock flag is tied to the
    /// name rather than the index; skins with the same name share one flag.
    /// </summary>
    protected string openedTag
    {
        get { return string.Format("Skin_{0}", SkinStoreManager.Instance.SkinStore.skins[skinIndex].name); }
    }
    /// <summary>
    /// Stored as 1 or 0; the default of 0 means a key that was never written reads as locked.
    /// </summary>
    public bool Opened
    {
        get { return PlayerPrefs.GetInt(openedTag, 0) == 1; }
        set { PlayerPrefs.SetInt(openedTag, value ? 1 : 0); }
    }

    /// <summary>
    /// Computed on each read, so it follows changes to the store's selection without any refresh.
    /// </summary>
    public bool selected
    {
        get { return SkinStoreManager.Instance.SelectedSkinIndex == skinIndex; }
    }

    [HideInInspector] public SkinSettings skinData;

    /// <summary>
    /// Makes Initialize run its setup only once, so button listeners are not added twice.
    /// </summary>
    private bool initialized;

    #region multipleSkin
    [Space(20)][SerializeField] public GameObject MultipleSkinButtons;
    [SerializeField] public Image infoBack;
    [SerializeField] public Sprite defaultInfoBackSprite;
    [SerializeField] public Sprite SelectedInfoBackSprite;
    [SerializeField] public Button nextButton;
    [SerializeField] public Button prevButton;
    [SerializeField] public Image ColorPicker;
    /// <summary>
    /// Index of the variant currently shown; wraps within 0..multipleSkinCount-1 in the next and
    /// previous handlers.
    /// </summary>
    private int multipleIndex = 0;
    /// <summary>
    /// Set from the length of multipleSkinSprites in MultipleSkinItemStart.
    /// </summary>
    private int multipleSkinCount = 0;
    #endregion

    #region ShareableSkin
    [HideInInspector] public SkinPlatform platform;
    [Space(20)] public Button shareButton;
    public Sprite[] shareButtonImages;

    /// <summary>
    /// True while a share coroutine is running; the share button ignores clicks until it is
    /// cleared, so only one unlock routine runs at a time.
    /// </summary>
    private bool pageOpening = false;
    /// <summary>
    /// Set by OnApplicationPause when the app goes to the background; the share coroutines read it
    /// and reset it.
    /// </summary>
    private bool leftApp = false;
    /// <summary>
    /// Static callback raised with the platform once a shareable skin has been unlocked.
    /// </summary>
    public static System.Action<SkinPlatform> isOpen;
    #endregion

    #region ConditionSkin

    [HideInInspector] public SkinCondition condition;
    [Space(20)][SerializeField] public GameObject Lock;

    public TextMeshProUGUI conditionText;
    public TextMeshProUGUI conditionRemaining;
    public GameObject conditionArea;
    public Button WatchAdButton;
    public Image WatchAdButtonAdIndicator;
    public RewardedSkinPopup RewardedSkinPopup;

    /// <summary>
    /// Target count for the condition, copied from skinData.limit in ConditionSkinItemAwake and
    /// shown as the right-hand side of the progress text.
    /// </summary>
    private int limit;
    public bool isTry;

    /// <summary>
    /// Unit x vector; SetScreenPosition scales it so that the scroll offset moves the parent only
    /// horizontally.
    /// </summary>
    private Vector2 v2PosX = new Vector2(1, 0);

    #region TRY BUTTON

    public Button TryButton;
    public Image TryButtonAdIndicator;
    public TrySkinPopup tryPopup;

    #endregion

    #region AvailableOnWeb

    public bool availableOnWeb = false;
    public GameObject onlyInMobile;

    public Button googlePlayButton;
    public Button appStoreButton;

    public GameObject WebMessageText;

    #endregion AvailableOnWeb

    #endregion

    /// <summary>
    /// Later calls return at once, so repeated calls leave the data and listeners unchanged.
    /// </summary>
    public void Initialize()
    {
        if (!initialized)
        {
            initialized = true;
            SetData();
            AssingButtons();
        }
    }

    /// <summary>
    /// Multiple skins start on their first variant, so multipleSkinSprites needs at least one
    /// entry. Other skins use their single sprite set and tint the card holder with its hue. For
    /// condition skins, the button wiring in ConditionSkinItemAwake runs here, before AssingButtons
    /// calls ConditionSkinItemStart.
    /// </summary>
    protected virtual void SetData()
    {
        skinData = SkinStoreManager.Instance.SkinStore.skins[skinIndex];
        skinType = skinData.skinType;

        if (skinType == SkinType.MultipleSkin)
        {
            itemImage.sprite = skinData.multipleSkinSprites[0].skin;
            hand1Image.sprite = skinData.multipleSkinSprites[0].hands;
            hand2Image.sprite = skinData.multipleSkinSprites[0].hands;
        }
        else
        {
            itemImage.sprite = skinData.SkinSprites.skin;
            hand1Image.sprite = skinData.SkinSprites.hands;
            hand2Image.sprite = skinData.SkinSprites.hands;
            SetCardholderColor(skinData.SkinSprites.SkinHue);
        }

        itemName.text = skinData.name;

        timeLimit = skinData.watchAgainHourLimit;
        selectButton.onClick.AddListener(FireItemSelectEvent);

        // The new banner appears only while SkinStoreManager.SkinMenuCheck is false; the same flag
        // gates the initial scroll in AssingButtons.
        if (isNew && !SkinStoreManager.SkinMenuCheck)
        {
            newBanner.SetActive(true);
        }

        if (skinData.skinType == SkinType.Condition)
        {
            ConditionSkinItemAwake();
        }
    }

    /// <summary>
    /// Recomputes the condition label and progress each time the card becomes active, so the
    /// counters show the current scores; it relies on skinData already being set by SetData.
    /// </summary>
    void OnEnable()
    {
        if (skinData.skinType == SkinType.Condition)
        {
            ConditionSkinItemEnable();
        }
    }

    /// <summary>
    /// Picks the type-specific setup; skin types other than these three get only the optional
    /// scroll positioning.
    /// </summary>
    protected virtual void AssingButtons()
    {
        if (showFirstScreen && !SkinStoreManager.SkinMenuCheck)
        {
            SetScreenPosition();
        }

        if (skinData.skinType == SkinType.MultipleSkin)
        {
            MultipleSkinItemStart();
        }
        else if (skinData.skinType == SkinType.Condition)
        {
            ConditionSkinItemStart();
        }
        else if (skinData.skinType == SkinType.Shareable)
        {
            ShareableSkinItemStart();
        }
    }

    /// <summary>
    /// Unlocks the card for any skin type. It writes the flag to PlayerPrefs and to skinData,
    /// raises the select event, shows the full sprite and hands, and hides all lock, share,
    /// condition and watch-ad UI. It also records the index in SkinCollection and bumps the
    /// unlocked count before the analytics calls, so the count sent already includes this skin.
    /// Each call appends the index and increments the count again.
    /// </summary>
    public virtual void OpenItem()
    {
        Opened = true;
        skinData.SetOpenStatus(true);
        FireItemSelectEvent();
        itemImage.color = Color.white;
        hand1Image.gameObject.SetActive(true);
        hand2Image.gameObject.SetActive(true);
        shareButton.gameObject.SetActive(false);
        lockImage.gameObject.SetActive(false);
        conditionArea.SetActive(false);
        WatchAdButton.gameObject.SetActive(false);
        Lock.SetActive(false);

        SkinCollection.Instance.IndexList.Add(skinIndex);
        DataManager.UnlockedSkinCount += 1;

        AnalyticUtility.SendEvent("GD_Player_Progress_Skins_Unlocked_" + skinData.name);
        AnalyticUtility.LogGD_PlayerSkinEvent("Progress", "Skins_Unlocked", skinData.name);
        AnalyticUtility.SetUnlockedSkinProperty(DataManager.UnlockedSkinCount);
    }

    /// <summary>
    /// Swaps in the selected background, shows the selected panel and marker, and hides the select
    /// button. Multiple skins also move the selected panel to y -400 and stretch it to 1.21
    /// vertically.
    /// </summary>
    public virtual void SelectItem()
    {
        SkinBack.sprite = SelectedSkinBackSprite;
        selectedPanel.SetActive(true);
        selectedButton.SetActive(true);
        selectButton.gameObject.SetActive(false);

        if (skinType == SkinType.MultipleSkin)
        {
            infoBack.sprite = SelectedInfoBackSprite;
            selectedPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -400);
            selectedPanel.GetComponent<RectTransform>().localScale = new Vector3(1f, 1.21f, 1f);
        }
    }

    /// <summary>
    /// Restores the default backgrounds and the select button; the panel position and scale set by
    /// SelectItem are left as they are, because the panel is hidden.
    /// </summary>
    public virtual void DeselectItem()
    {
        SkinBack.sprite = defaultSkinBackSprite;
        selectedPanel.SetActive(false);
        selectedButton.SetActive(false);
        selectButton.gameObject.SetActive(true);

        if (skinType == SkinType.MultipleSkin)
        {
            infoBack.sprite = defaultInfoBackSprite;
        }
    }

    #region SHOW FIRST SCREEN

    /// <summary>
    /// Scrolls the grid's parent so that a card past the first four comes into view; indexes 0 to 3
    /// leave the position untouched.
    /// </summary>
    public void SetScreenPosition()
    {
        if (skinIndex > 3)
        {
            GameObject Parent = transform.parent.gameObject;
            Vector3 vec = new Vector3();
            Vector2 v2Calc = new Vector2(0, 0);

            // Example: with grid spacing x of 20 and a card width of 300, skinIndex 5 gives 20 +
            // (300 + 20) * 2 = 660, so the parent moves to x -660.
            float xCalc = Parent.GetComponent<GridLayoutGroup>().spacing.x + (transform.GetComponent<RectTransform>().sizeDelta.x + Parent.GetComponent<GridLayoutGroup>().spacing.x) * (skinIndex - 3);
            // Multiplying by (1, 0) gives (-xCalc, 0); z stays 0 from the default Vector3.
            v2Calc = -xCalc * v2PosX;
            vec.x = v2Calc.x;
            vec.y = v2Calc.y;

            transform.parent.localPosition = vec;
        }
    }
    #endregion



    #region shareSkin

    /// <summary>
    /// Only shareable skins track pauses, because their unlock coroutines check whether the player
    /// left the app.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (skinData.skinType == SkinType.Shareable)
        {
            ShareableItemOnApplicationPause(paused);
        }
    }

    #endregion

    /// <summary>
    /// Tints every card holder piece with the skin hue; an empty array leaves nothing to tint.
    /// </summary>
    private void SetCardholderColor(Color c)
    {
        for (int i = 0; i < CardHolderPieces.Length; i++)
        {
            CardHolderPieces[i].color = c;
        }
    }

    #region multipleSkin

    /// <summary>
    /// Multiple-variant skins are always treated as unlocked: the flag is written to true before it
    /// is read, so the hands are always shown.
    /// </summary>
    private void MultipleSkinItemStart()
    {
        multipleSkinCount = skinData.multipleSkinSprites.Length;
        MultipleSkinButtons.SetActive(true);
        Opened = true;
        skinData.SetOpenStatus(true);
        if (Opened)
        {
            hand1Image.gameObject.SetActive(true);
            hand2Image.gameObject.SetActive(true);
        }
        if (selected)
        {
            MultipleSkinSelectItem();
            // Inside this branch SelectedSkinIndex already equals skinIndex, so the assignment
            // keeps the same value.
            skinIndex = SkinStoreManager.Instance.SelectedSkinIndex;

        }
        else
        {
            DeselectItem();
        }
        // multipleIndex is still 0 on first setup, so the card shows the first variant and writes
        // it into skinData.SkinSprites.
        skinData.SkinSprites = skinData.multipleSkinSprites[multipleIndex];
        itemImage.sprite = skinData.SkinSprites.skin;
        hand1Image.sprite = skinData.SkinSprites.hands;
        hand2Image.sprite = skinData.SkinSprites.hands;
        ColorPicker.color = skinData.SkinSprites.SkinHue;

        itemName.text = skinData.name;

        // Advances with wraparound; with 3 variants the index goes 2 to 3 and is reset to 0. When
        // this card is selected, the event is raised again so listeners receive the newly chosen
        // variant through skinData.SkinSprites.
        nextButton.onClick.AddListener(() =>
        {

            multipleIndex += 1;
            if (multipleIndex >= multipleSkinCount)
            {
                multipleIndex = 0;
            }
            skinData.SkinSprites = skinData.multipleSkinSprites[multipleIndex];
            itemImage.sprite = skinData.SkinSprites.skin;
            hand1Image.sprite = skinData.SkinSprites.hands;
            hand2Image.sprite = skinData.SkinSprites.hands;
            ColorPicker.color = skinData.SkinSprites.SkinHue;
            if (selected)
            {
                FireItemSelectEvent();
            }
        });

        // Steps back with wraparound; with 3 variants, 0 becomes -1 and is reset to 2. When
        // selected, it re-raises the event just like the next handler.
        prevButton.onClick.AddListener(() =>
        {

            multipleIndex -= 1;
            if (multipleIndex < 0)
            {
                multipleIndex = multipleSkinCount - 1;
            }
            skinData.SkinSprites = skinData.multipleSkinSprites[multipleIndex];
            itemImage.sprite = skinData.SkinSprites.skin;
            hand1Image.sprite = skinData.SkinSprites.hands;
            hand2Image.sprite = skinData.SkinSprites.hands;
            ColorPicker.color = skinData.SkinSprites.SkinHue;
            if (selected)
            {
                FireItemSelectEvent();
            }
        });
    }

    private void MultipleSkinSelectItem()
    {
        SelectItem();
    }

    #endregion

    #region ShareableSkin

    /// <summary>
    /// Raises isOpen only when something is subscribed.
    /// </summary>
    private void FireIsOpen(SkinPlatform p)
    {
        if(isOpen != null)
        {
            isOpen(p);
        }
    }

    /// <summary>
    /// A locked card gets a share button whose click starts the routine for its platform. It also
    /// gets the platform's button sprite, a black silhouette and the lock icon, and selection is
    /// hidden. An unlocked card just shows its selected or deselected state. The share listener is
    /// registered only when the card is locked at setup.
    /// </summary>
    private void ShareableSkinItemStart()
    {
        platform = skinData.skinPlatform;
        if (Opened)
        {
            hand1Image.gameObject.SetActive(true);
            hand2Image.gameObject.SetActive(true);
        }
        if (!Opened)
        {
            shareButton.onClick.AddListener(() =>
            {
                if (!pageOpening)
                {
                    switch (platform)
                    {
                        case SkinPlatform.Facebook:
                            StartCoroutine(OpenFacebookPageRoutine());
                            break;
                        case SkinPlatform.Twitter:
                            StartCoroutine(OpenTwitterPageRoutine());
                            break;
                        case SkinPlatform.Youtube:
                            StartCoroutine(OpenYoutubePageRoutine());
                            break;
                        case SkinPlatform.Instagram:
                            StartCoroutine(OpenInstagramPageRoutine());
                            break;
                    }
                }
            });
            selectedPanel.SetActive(false);
            selectedButton.SetActive(false);
            selectButton.gameObject.SetActive(false);

            // Sprite slots in shareButtonImages are ordered Facebook 0, Twitter 1, Instagram 2,
            // Youtube 3, which differs from the order of the switch cases.
            switch (platform)
            {
                case SkinPlatform.Facebook:
                    shareButton.GetComponent<Image>().sprite = shareButtonImages[0];
                    break;
                case SkinPlatform.Twitter:
                    shareButton.GetComponent<Image>().sprite = shareButtonImages[1];
                    break;
                case SkinPlatform.Youtube:
                    shareButton.GetComponent<Image>().sprite = shareButtonImages[3];
                    break;
                case SkinPlatform.Instagram:
                    shareButton.GetComponent<Image>().sprite = shareButtonImages[2];
                    break;
            }

            shareButton.gameObject.SetActive(true);
            itemImage.color = Color.black;
            lockImage.SetActive(true);
        }
        else
        {
            if (selected)
            {
                ShareableSkinSelectItem();
            }
            else
            {
                DeselectItem();
            }

            itemImage.color = Color.white;
            lockImage.SetActive(false);
        }
    }

    private void ShareableSkinSelectItem()
    {
        SelectItem();
        shareButton.gameObject.SetActive(false);
        lockImage.SetActive(false);
    }

    /// <summary>
    /// Only the move into pause is recorded; resuming leaves the flag for the coroutine to consume.
    /// </summary>
    private void ShareableItemOnApplicationPause(bool paused)
    {
        if (paused)
        {
            leftApp = true;
        }
    }

    /// <summary>
    /// Opens the page and waits 0.75 seconds. If a pause was seen in that time, the flag is
    /// cleared; otherwise a further 0.1 seconds passes, for 0.85 seconds in all. Either way the
    /// skin is then unlocked and listeners are told. pageOpening is cleared so the button works
    /// again, and the congrats screen and next platform button follow.
    /// </summary>
    IEnumerator OpenFacebookPageRoutine()
    {
        Application.OpenURL(Utils.FacebookPageURL);
        pageOpening = true;
        leftApp = false;
        yield return new WaitForSeconds(0.75f);
        if (leftApp)
        {
            leftApp = false;
        }
        else
        {
            yield return new WaitForSeconds(.1f);
        }
        OpenItem();
        FireIsOpen(SkinPlatform.Facebook);
        pageOpening = false;
        UIScreenController.Instance.OpenCongratsScreen();

        Utils.instance.NextPlatformButton();
    }

    /// <summary>
    /// Same unlock sequence as the Facebook routine, using the Twitter page and platform.
    /// </summary>
    IEnumerator OpenTwitterPageRoutine()
    {
        Application.OpenURL(Utils.TwitterPageURL);
        pageOpening = true;
        leftApp = false;
        yield return new WaitForSeconds(0.75f);
        if (leftApp)
        {
            leftApp = false;
        }
        else
        {
            yield return new WaitForSeconds(.1f);
        }
        OpenItem();
        FireIsOpen(SkinPlatform.Twitter);
        pageOpening = false;
        UIScreenController.Instance.OpenCongratsScreen();
        Utils.instance.NextPlatformButton();
    }

    /// <summary>
    /// Same unlock sequence as the Facebook routine, using the Youtube page and platform.
    /// </summary>
    IEnumerator OpenYoutubePageRoutine()
    {
        Application.OpenURL(Utils.YoutubePageURL);
        pageOpening = true;
        leftApp = false;
        yield return new WaitForSeconds(0.75f);
        if (leftApp)
        {
            leftApp = false;
        }
        else
        {
            yield return new WaitForSeconds(.1f);
        }
        OpenItem();
        FireIsOpen(SkinPlatform.Youtube);
        pageOpening = false;
        UIScreenController.Instance.OpenCongratsScreen();
        Utils.instance.NextPlatformButton();
    }

    /// <summary>
    /// Same unlock sequence as the Facebook routine, using the Instagram page and platform.
    /// </summary>
    IEnumerator OpenInstagramPageRoutine()
    {
        Application.OpenURL(Utils.InstagramPageURL);
        pageOpening = true;
        leftApp = false;
        yield return new WaitForSeconds(0.75f);
        if (leftApp)
        {
            leftApp = false;
        }
        else
        {
            yield return new WaitForSeconds(.1f);
        }
        OpenItem();
        FireIsOpen(SkinPlatform.Instagram);
        pageOpening = false;
        UIScreenController.Instance.OpenCongratsScreen();
        Utils.instance.NextPlatformButton();
    }

    #endregion

    #region ConditionSkin

    /// <summary>
    /// Read-only view of the condition target; it stays 0 until ConditionSkinItemAwake runs for a
    /// condition skin.
    /// </summary>
    public int Limit
    {
        get { return limit; }
    }

    /// <summary>
    /// Loads the condition and target. It wires the watch-ad button only for a locked WatchAd skin,
    /// and shows its ad indicator according to GameManager's AdDeviceCheck. A click logs analytics,
    /// passes this card to the rewarded popup and activates it. The try button listener is added
    /// whatever isTry says; its visibility is set in ConditionSkinItemEnable.
    /// </summary>
    private void ConditionSkinItemAwake()
    {
        condition = skinData.skinCondition;
        limit = skinData.limit;

        //Watch WatchAd button activation
        if (condition == SkinCondition.WatchAd && !Opened)
        {
            WatchAdButtonAdIndicator.gameObject.SetActive(GameManager.Instance.AdDeviceCheck());
            WatchAdButton.gameObject.SetActive(true);
            WatchAdButton.onClick.AddListener(() =>
            {
                AnalyticUtility.SendEvent(string.Format("UI_Button_SkinScreen_Watch_{0}", skinData.name));
                AnalyticUtility.LogUI_ButtonEvent("SkinScreen", "Watch", skinData.name);
                RewardedSkinPopup.ShowScreen(this);
                RewardedSkinPopup.gameObject.SetActive(true);
            });
        }

        if (isTry)
        {
            TryButtonAdIndicator.gameObject.SetActive(GameManager.Instance.AdDeviceCheck());
        }

        TryButton.onClick.AddListener(() =>
        {
            AnalyticUtility.SendEvent(string.Format("UI_Button_SkinScreen_Try"));
            AnalyticUtility.LogUI_ButtonEvent("SkinScreen", "Try");
            AnalyticUtility.SendEvent(string.Format("UI_Button_SkinScreen_Try_{0}", skinData.name));
            AnalyticUtility.LogUI_ButtonEvent("SkinScreen", "Try", skinData.name);
            // The popup is activated before ShowScreen, and it receives the sprite set currently
            // held in skinData.SkinSprites.
            tryPopup.gameObject.SetActive(true);
            AdUtilities.HasRewardedVideo();
            tryPopup.ShowScreen(skinData.SkinSprites);
        });
    }

    /// <summary>
    /// An unlocked card shows its selected or deselected state and the full sprite. A locked card
    /// shows the condition area, both lock objects and a black silhouette.
    /// </summary>
    private void ConditionSkinItemStart()
    {
        //Unlocked
        if (Opened)
        {
            if (selected)
            {
                ConditionSkinSelectItem();
            }
            else
            {
                DeselectItem();
            }

            itemImage.color = Color.white;
            lockImage.SetActive(false);
            hand1Image.gameObject.SetActive(true);
            hand2Image.gameObject.SetActive(true);
        }
        //Locked
        else
        {
            conditionArea.SetActive(true);
            Lock.SetActive(true);

            itemImage.color = Color.black;
            lockImage.SetActive(true);
        }
    }
    //Unlock progress is shown
    private void ConditionSkinItemEnable()
    {
        // The label for this condition is used as a format string with limit as {0}; for example,
        // a label holding {0} with a limit of 10 shows 10 in that spot.
        conditionText.text = string.Format(SkinCollection.Instance.conditionLabelTexts[condition], limit);

        if (!Opened)
        {
            // Progress shows as current/limit; for example, 7 victories against a limit of 20
            // gives "7/20". Event-bound conditions show their counter only while the current
            // event's name matches, and otherwise hide it, and nothing here turns it back on. Once
            // the skin is opened, the progress text is left unchanged.
            switch (condition)
            {
                case SkinCondition.TotalVictory:
                    conditionRemaining.text = string.Format("{0}/{1}", ScoreManager.TotalVictories, limit);
                    break;
                case SkinCondition.EasterEgg:
                    if (ClownEvents.Instance.CurrentEvent.EventName.Equals("EasterEvent"))
                    {
                        conditionRemaining.text = string.Format("{0}/{1}", ScoreManager.TotalCollectedEggCount, limit);
                    }
                    else
                    {
                        conditionRemaining.gameObject.SetActive(false);
                    }
                    break;
                case SkinCondition.EasterGoldenEgg:
                    if (ClownEvents.Instance.CurrentEvent.EventName.Equals("EasterEvent"))
                    {
                        conditionRemaining.text = string.Format("{0}/{1}", ScoreManager.TotalCollectedGoldenEggCount, limit);
                    }
                    else
                    {
                        conditionRemaining.gameObject.SetActive(false);
                    }
                    break;
                case SkinCondition.PlayHalloweenXTimes:
                    if (ClownEvents.Instance.CurrentEvent.EventName.Equals("HalloweenEvent"))
                    {
                        conditionRemaining.text = string.Format("{0}/{1}", ScoreManager.PlayHalloweenXTimes, limit);
                    }
                    else
                    {
                        conditionRemaining.gameObject.SetActive(false);
                    }
                    break;
                case SkinCondition.PlayWinterXTimes:
                    if (ClownEvents.Instance.CurrentEvent.EventName.Equals("WinterEvent"))
                    {
                        conditionRemaining.text = string.Format("{0}/{1}", ScoreManager.PlayWinterXTimes, limit);
                    }
                    else
                    {
                        conditionRemaining.gameObject.SetActive(false);
                    }
                    break;
                case SkinCondition.HalloweenCandy:
                    if (ClownEvents.Instance.CurrentEvent.EventName.Equals("HalloweenEvent"))
                    {
                        conditionRemaining.text = string.Format("{0}/{1}", ScoreManager.TotalCollectedHalloweenCandyCount, limit);
                    }
                    else
                    {
                        conditionRemaining.gameObject.SetActive(false);
                    }
                    break;
                case SkinCondition.TotalKillAtHalloween:
                    if (ClownEvents.Instance.CurrentEvent.EventName.Equals("HalloweenEvent"))
                    {
                        conditionRemaining.text = string.Format("{0}/{1}", ScoreManager.TotalEventKillCount, limit);
                    }
                    else
                    {
                        conditionRemaining.gameObject.SetActive(false);
                    }
                    break;
                case SkinCondition.TotalZombieKill:
                    if (ClownEvents.Instance.CurrentEvent.EventName.Equals("HalloweenEvent"))
                    {
                        conditionRemaining.text = string.Format("{0}/{1}", ScoreManager.TotalZombieKillCount, limit);
                    }
                    else
                    {
                        conditionRemaining.gameObject.SetActive(false);
                    }
                    break;
                case SkinCondition.TotalKillAtWinter:
                    if (ClownEvents.Instance.CurrentEvent.EventName.Equals("WinterEvent"))
                    {
                        conditionRemaining.text = string.Format("{0}/{1}", ScoreManager.TotalEventKillCount, limit);
                    }
                    else
                    {
                        conditionRemaining.gameObject.SetActive(false);
                    }
                    break;
                case SkinCondition.TotalYetiCatch:
                    if (ClownEvents.Instance.CurrentEvent.EventName.Equals("WinterEvent"))
                    {
                        conditionRemaining.text = string.Format("{0}/{1}", ScoreManager.TotalYetiCatch, limit);
                    }
                    else
                    {
                        conditionRemaining.gameObject.SetActive(false);
                    }
                    break;
                case SkinCondition.TotalVictoryAtWinter:
                    if (ClownEvents.Instance.CurrentEvent.EventName.Equals("WinterEvent"))
                    {
                        conditionRemaining.text = string.Format("{0}/{1}", ScoreManager.TotalVictoriesOnSnow, limit);
                    }
                    else
                    {
                        conditionRemaining.gameObject.SetActive(false);
                    }
                    break;
                case SkinCondition.SeasonSkinCount:
                    if (ClownEvents.Instance.CurrentEvent.EventName.Equals("WinterEvent"))
                    {
                        conditionRemaining.text = string.Format("{0}/{1}", ScoreManager.TotalSeasonSkinCount, limit);
                    }
                    else
                    {
                        conditionRemaining.gameObject.SetActive(false);
                    }
                    break;
                case SkinCondition.DailyPlay:
                    conditionRemaining.text = string.Format("{0}/{1}", SkinStoreManager.ConsecutiveDailyPlay, limit);
                    break;
                case SkinCondition.TotalKill:
                    conditionRemaining.text = string.Format("{0}/{1}", ScoreManager.TotalKillCount, limit);
                    break;
                default:
                    conditionRemaining.gameObject.SetActive(false);
                    break;
            }
        }


        // The try button appears only when isTry is set, the network is reachable and the skin is
        // still locked. The condition area moves to y -50 when the button is shown and to y 90
        // when it is hidden.
        if (isTry)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable && !Opened)
            {
                TryButton.gameObject.SetActive(true);
                conditionArea.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -50);
            }
            else
            {
                TryButton.gameObject.SetActive(false);
                conditionArea.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 90);
            }

        }
    }

    /// <summary>
    /// Beyond the common selection visuals, this hides the condition area and both lock objects,
    /// because a selected condition skin is already unlocked.
    /// </summary>
    private void ConditionSkinSelectItem()
    {
        SelectItem();
        conditionArea.SetActive(false);
        Lock.SetActive(false);
        lockImage.SetActive(false);
    }

    #endregion
}
