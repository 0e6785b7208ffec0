/*
 * Skin store screen. On enable it sets its entry in SkinStoreManager's per-screen enable table, it
 * requests a rewarded video before showing, and its close button returns to the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinScreen : UIScreen
{
    public Button closeButton;
    public RectTransform container;

    protected override void OnEnable()
    {
        base.OnEnable();

        // The SkinScreen entry is set only while the static SkinMenuCheck flag is false and the
        // entry is not yet true.
        if (!SkinStoreManager.SkinMenuCheck && !SkinStoreManager.Instance.UIScreensEnableCheck[SkinStoreManager.UIScreens.SkinScreen])
        {
            SkinStoreManager.Instance.UIScreensEnableCheck[SkinStoreManager.UIScreens.SkinScreen] = true;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void ShowScreen()
    {
        DalraVo.TransportLayer.TransportLayer.AdManager.RequestRewardedVideo(AdUtilities.RewardedAdUnitId);
        base.ShowScreen();
    }

    void Start()
    {
        closeButton.onClick.AddListener(() =>
        {
            UIScreenController.Instance.OpenMenuScreen();
        });
    }

    void Handle_PlayButtonClick()
    {

    }

    void Handle_StartBiggerButtonClick()
    {

    }
}
