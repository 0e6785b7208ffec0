/*
 * Shows a skin that unlocks through rewarded videos and keeps its progress in PlayerPrefs under
 * keys built from the skin's name. ShowScreen fills in the images and name, then ShowWatchCount
 * draws "count/limit" and decides whether the watch button can be pressed. The button asks
 * AdManager for a rewarded video tagged with the RewardedSkin placement. The ad event handler is
 * subscribed only while the popup is enabled. It counts each rewarded result, stores the time,
 * asks SkinCollection to check the unlock, and then either moves to the congrats screen or redraws
 * the count.
 */
using DalraVo.TransportLayer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Stores
{
    // The pop-up of a skin unlocked by watching rewarded videos (SkinCondition.WatchAd): shows the skin and how many of
    // its videos have been watched; each rewarded video counts one, the next one waits the skin's timeLimit in hours,
    // and at the skin's limit SkinCollection unlocks the skin and the congrats screen shows it.
    public class RewardedSkinPopup : MonoBehaviour
    {
        public Image skinImage;
        public Image hand1Image;
        public Image hand2Image;
        public TextMeshProUGUI skinNameText;
        public TextMeshProUGUI watchCountText;
        public Button watchButton;
        public Button closeButton;

        /// <summary>
        /// Set by ShowScreen. Every key property reads skinItem.skinData.name, so nothing that
        /// touches WatchCount or the time key may run before ShowScreen, or it throws
        /// NullReferenceException.
        /// </summary>
        private SkinItem skinItem;

        private string WatchCountTag
        {
            // Keys come from the skin's name only, so two skins with the same name would share one
            // count.
            get { return string.Format("RewardedSkin_{0}_WatchCount", skinItem.skinData.name); }
        }

        private int WatchCount
        {
            // A missing key reads as 0, so a skin never watched shows "0/limit".
            get { return PlayerPrefs.GetInt(WatchCountTag, 0); }
            set { PlayerPrefs.SetInt(WatchCountTag, value); }
        }

        // UTC milliseconds of the last rewarded video
        private string LastWatchTimeTag
        {
            get { return string.Format("RewardedSkin_{0}_LastWatchTime", skinItem.skinData.name); }
        }

        private void Awake()
        {
            watchButton.onClick.AddListener(Handle_WatchButton);
            closeButton.onClick.AddListener(Close);
        }

        private void OnEnable()
        {
            TransportLayer.AdManager.OnRewardedVideoShowEvent += AdManager_OnRewardedSkinAdWatched;
        }

        private void OnDisable()
        {
            TransportLayer.AdManager.OnRewardedVideoShowEvent -= AdManager_OnRewardedSkinAdWatched;
        }

        public void ShowScreen(SkinItem item)
        {
            // Activation comes first: it runs OnEnable, which subscribes the ad handler before any
            // video can be started from this screen.
            gameObject.SetActive(true);

            skinItem = item;

            SkinSprites skinSprites = item.skinData.SkinSprites;
            skinImage.sprite = skinSprites.skin;
            hand1Image.sprite = skinSprites.hands;
            hand2Image.sprite = skinSprites.hands;
            skinNameText.text = item.skinData.name;

            ShowWatchCount();
        }

        private void ShowWatchCount()
        {
            watchCountText.text = string.Format("{0}/{1}", WatchCount, skinItem.Limit);

            // With no stored time, "0" parses to the epoch and the gap is decades, so the button
            // is enabled on a first view.
            long lastWatchTime = long.Parse(PlayerPrefs.GetString(LastWatchTimeTag, "0"));
            // The gap is divided by 3,600,000 milliseconds per hour, as a double. For example,
            // with timeLimit 2 and a last watch 90 minutes ago, 5,400,000 / 3,600,000 = 1.5 < 2,
            // so the button is disabled. The value is computed only here, on ShowScreen and after
            // a reward.
            watchButton.interactable = (Utilities.GetUTCTimeAsMilliseconds() - lastWatchTime) / 3600000d >= skinItem.timeLimit;
        }

        private void Handle_WatchButton()
        {
            TransportLayer.AdManager.ShowRewardedVideo(AdUtilities.RewardedAdUnitId, AdUtilities.RewardedAd.RewardedSkin.ToString());
        }

        private void Close()
        {
            gameObject.SetActive(false);
        }

        private void AdManager_OnRewardedSkinAdWatched(string adUnitId, string from, AdResult result)
        {
            // The handler hears every rewarded video. Only this placement's string with a REWARD
            // result counts, so other placements, and videos that were closed or failed, change
            // nothing.
            if (from.Equals(AdUtilities.RewardedAd.RewardedSkin.ToString()) && result == AdResult.REWARD)
            {
                WatchCount++;
                // The time is stored as a string because a millisecond count does not fit
                // PlayerPrefs' int.
                PlayerPrefs.SetString(LastWatchTimeTag, Utilities.GetUTCTimeAsMilliseconds().ToString());
                // Gets the count after the increment, e.g. 2 for the second video.
                SkinCollection.Instance.Check4RewardedSkin(SkinCondition.WatchAd, WatchCount);

                // Read after Check4RewardedSkin, so an unlock made by that check closes the popup
                // right away.
                if (skinItem.Opened)
                {
                    Close();
                    UIScreenController.Instance.OpenCongratsScreen();
                }
                else
                {
                    ShowWatchCount();
                }
            }
        }
    }
}
