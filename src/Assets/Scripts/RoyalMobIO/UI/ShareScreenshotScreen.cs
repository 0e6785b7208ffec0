/*
 * Shows the captured screenshot with its scoreboard in a popup. It sizes the image to the
 * texture's aspect ratio inside a bordered frame and shares it through the transport layer's
 * Instagram chooser. Closing or hiding the screen clears GameManager's screenshotTaken flag, and
 * the close button also returns to the menu.
 */
using DalraVo.TransportLayer;
using UnityEngine;
using UnityEngine.UI;

public class ShareScreenshotScreen : UIScreen
{
    public Button Container;
    public Button instButton;
    public RawImage ssImage;
    public Image ssHolder;
    public Button closeButton;
    /// <summary>
    /// Extra space added on each side of the image when sizing the holder frame.
    /// </summary>
    public float holderBorderThickness;

    private Texture2D texture;

    void Start()
    {
        // Close button
        closeButton.onClick.AddListener(() =>
        {
            GameManager.Instance.screenshotTaken = false;
            UIScreenController.Instance.OpenMenuScreen();
        });

        // Instagram button
        instButton.onClick.AddListener(ShareOnInstagram);
    }

    protected override void ShowScreen()
    {
        base.ShowScreen();
        AnalyticUtility.SendEvent("UI_Popup_Screenshot");
        AnalyticUtility.LogUI_PopupEvent("Screenshot","");

        // The texture comes from CaptureScreenshot, and the sizing below reads its width and
        // height.
        ssImage.texture = CaptureScreenshot.instance.ScreenshotWithScoreboardTexture;

        // scaling
        Vector2 newSizeDelta = new Vector2(
                ssImage.rectTransform.sizeDelta.y * ((float)ssImage.texture.width / ssImage.texture.height),
                ssImage.rectTransform.sizeDelta.y
            );

        // Keeps the current height and sets the width from the texture's aspect ratio. The float
        // cast avoids integer division: a height of 600 with a 1080x1920 texture gives a width of
        // 337.5.
        ssImage.rectTransform.sizeDelta = newSizeDelta;

        Vector2 newHolderSizeDelta = new Vector2(
                newSizeDelta.x + (holderBorderThickness * 2f),
                newSizeDelta.y + (holderBorderThickness * 2f)
            );

        // The holder grows by the border on both sides of each axis, so a border of 10 turns
        // 337.5x600 into 357.5x620.
        ssHolder.rectTransform.sizeDelta = newHolderSizeDelta;
    }

    protected override void HideScreen()
    {
        base.HideScreen();
        GameManager.Instance.screenshotTaken = false;
    }

    public void ShareOnInstagram()
    {
        // Only the displayed texture is tested here, while the texture that gets shared is read
        // from CaptureScreenshot again below.
        if ((Texture2D)ssImage.texture != null)
        {
            AnalyticUtility.SendEvent("UI_Button_ScreenshotPopup_Share");
            AnalyticUtility.LogUI_ButtonEvent("ScreenshotPopup", "Share");

            if (ScoreManager.LastRank == 1)
            {
                AnalyticUtility.SendEvent("UI_Button_ScreenshotPopup_VictoryShare");
                AnalyticUtility.LogUI_ButtonEvent("ScreenshotPopup", "VictoryShare");
            }

            AppTrackingAnalyticUtility.ShareScreenshotEvent();

            TransportLayer.ShareMediaManager.ShareOnInstagram(
                "Hey! Look at that awesome screenshot from #mobgio! ",
                Utils.StorePageURL,
                CaptureScreenshot.instance.ScreenshotWithScoreboardTexture,
                DalraVo.TransportLayer.InstagramShareType.CHOOSER);
        }
        else
        {
            Debug.Log("null");
        }
    }
}
