/*
 * Pop-up that shows newly unlocked skins one at a time from SkinCollection's queue of indices, and
 * returns to the skins screen or the menu once the queue is empty. ShowScreen resets the index and
 * shows the first queued skin, and the close button advances to the next one. The Instagram button
 * shares a screenshot of the current skin, taking a new one only when the cached texture's name
 * does not match that skin. Analytics events record the pop-up and each share.
 */
using UnityEngine;
using UnityEngine.UI;
using DalraVo.TransportLayer;

public class CongratsScreen : UIScreen
{
    public GameObject panel;
    public Image skinHead;
    public Image skinHandLeft;
    public Image skinHandRight;
    public Button closeButton;
    public Button instagramButton;
    private string nameOfSkin;

    private SkinSprites currentSkinSprites;
    private int currentIndex;
    private int shotenIndex;
    public Sprite twitterSprite;

    public void Awake()
    {
        closeButton.onClick.AddListener(ChangeStatus);
        instagramButton.onClick.AddListener(ShareOnInstagram);

    }

    protected override void ShowScreen()
    {
        base.ShowScreen();
        // -1 marks that no skin has been taken from the queue yet.
        currentIndex = -1;
        ChangeStatus();

        // ChangeStatus has just run, so nameOfSkin names the skin now on screen.
        AnalyticUtility.SendEvent(string.Format("UI_Popup_UnlockedSkin_{0}", nameOfSkin));
        AnalyticUtility.LogUI_PopupEvent("UnlockedSkin", nameOfSkin);
    }

    public void ChangeStatus()
    {
        if (SkinCollection.Instance.IndexList.Count > 0)
        {
            // Takes the head of the queue and removes it after display, so each call shows the
            // next unlocked skin.
            currentIndex = SkinCollection.Instance.IndexList[0];
            currentSkinSprites = SkinStoreManager.Instance.SkinStore.skins[currentIndex].SkinSprites;
            skinHead.sprite = currentSkinSprites.skin;
            skinHandLeft.sprite = currentSkinSprites.hands;
            skinHandRight.sprite = currentSkinSprites.hands;
            nameOfSkin = currentSkinSprites.skinName;

            SkinCollection.Instance.IndexList.RemoveAt(0);
        }
        else if (UIScreenController.Instance.PreviousScreenType == UIScreenType.Skins)
        {
            UIScreenController.Instance.OpenSkinsScreen();
        }
        else
        {
            UIScreenController.Instance.OpenMenuScreen();
        }
    }

    public void ShareOnInstagram()
    {
        // Disabled to block repeat taps and re-enabled in both branches. In the new-screenshot
        // branch, re-enabling happens in the callback even when no texture was produced.
        instagramButton.enabled = false;
        var shotTexture = CaptureScreenshot.instance.SkinShotTexture;
        // The cached screenshot is reused only when its texture name equals the current skin's
        // name.
        if (shotTexture == null || !shotTexture.name.Equals(currentSkinSprites.skinName))
        {
            // The screenshot is taken asynchronously. Sharing and analytics run only if a texture
            // exists when the callback fires.
            CaptureScreenshot.instance.TakeSkinShoot(currentIndex, () =>
            {
                if (CaptureScreenshot.instance.SkinShotTexture != null)
                {
                    TransportLayer.ShareMediaManager.ShareOnInstagram(
                        "Hey! Check out #galnelio. I've got a new skin! ",
                        Utils.StorePageURL,
                        CaptureScreenshot.instance.SkinShotTexture,
                        InstagramShareType.CHOOSER);

                    AnalyticUtility.SendEvent(string.Format("UI_Button_UnlockedSkinPopup_Instagram_{0}", nameOfSkin));
                    AnalyticUtility.LogUI_ButtonEvent("UnlockedSkinPopup", "Instagram", nameOfSkin);

                    AppTrackingAnalyticUtility.ShareSkinEvent();
                }
                instagramButton.enabled = true;
            });
        }
        else
        {
            TransportLayer.ShareMediaManager.ShareOnInstagram(
                "Hey! Check out #galnelio. I've got a new skin! ",
                Utils.StorePageURL,
                shotTexture,
                InstagramShareType.CHOOSER);
            instagramButton.enabled = true;

            AnalyticUtility.SendEvent(string.Format("UI_Button_UnlockedSkinPopup_Instagram_{0}", nameOfSkin));
            AnalyticUtility.LogUI_ButtonEvent("UnlockedSkinPopup", "Instagram", nameOfSkin);

            AppTrackingAnalyticUtility.ShareSkinEvent();
        }
    }


}
