/*
 * Popup that lets the player try a skin before a match. ShowScreen activates it, keeps the skin
 * and spins. With no rewarded video it plays a free 5-second spin; otherwise it plays one of seven
 * ad spins and then shows a rewarded video. A reward, or a video missing after the spin, starts a
 * closing-border game with the skin, on the classic map or the current event's map. Any other ad
 * result just closes the popup.
 */
using DalraVo.TransportLayer;
using System.Collections;
using UnityEngine;

public class TrySkinPopup : MonoBehaviour
{
    public bool TryButtonClicked
    {
        get
        {
            return PlayerPrefs.GetInt(nameof(TryButtonClicked), 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(nameof(TryButtonClicked), value ? 1 : 0);
        }
    }

    public Animator SpinAnim;

    /// <summary>
    /// Set by ShowScreen and read later by StartGameWithSkin, which may run from the ad callback.
    /// </summary>
    SkinSprites skinData;

    bool isFree;
    bool isSpin;
    float currentDist;
    float MaxD;
    float MinD;

    int randWatchPoint;

    float Dist;
    WaitForSeconds waitForFreeAnim = new WaitForSeconds(5);
    
    WaitForEndOfFrame wfef = new WaitForEndOfFrame();

    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable means only an enabled popup reacts, and
        // re-enabling never adds a second handler.
        TransportLayer.AdManager.OnRewardedVideoShowEvent += AdManager_OnTryAdWatched;
    }

    private void OnDisable()
    {
        TransportLayer.AdManager.OnRewardedVideoShowEvent -= AdManager_OnTryAdWatched;

        isSpin = false;
    }

    public void ShowScreen(SkinSprites skin)
    {
        gameObject.SetActive(true);

        skinData = skin;
        
        Spin(!AdUtilities.HasRewardedVideo());
    }

    void Spin(bool free = false)
    {
        isFree = free;

        if (isFree)
        {
            StartCoroutine(StartFree());
        }

        else
        {
            StartCoroutine(StartAd());
        }
    }

    IEnumerator StartFree()
    {
        SpinAnim.Play("SpinFree", 0, 0);

        yield return waitForFreeAnim;

        StartGameWithSkin();
    }

    IEnumerator StartAd()
    {
        // The integer Range gives 0–6, one of the states SpinAd0 to SpinAd6.
        int seed = Random.Range(0, 7);

        SpinAnim.Play($"SpinAd{seed}", 0, 0);

        yield return wfef;
        // Waits one frame so the state info reports the new spin state, then waits its length plus
        // one second.
        yield return new WaitForSeconds(SpinAnim.GetCurrentAnimatorStateInfo(0).length + 1);

        // Availability is checked again because the video may have been lost during the spin.
        if (AdUtilities.HasRewardedVideo())
        {
            TransportLayer.AdManager.ShowRewardedVideo(AdUtilities.RewardedAdUnitId, AdUtilities.RewardedAd.TrySkin.ToString());
        }
        else
        {
            StartGameWithSkin();
        }
    }

    private void StartGameWithSkin()
    {
        // Deactivating runs OnDisable first, which unsubscribes from ad events before the game
        // starts.
        gameObject.SetActive(false);

        if (!GameManager.Instance.isEventPlayActive)
        {
            GameManager.Instance.StartGame(GameMode.ClosingBorder, false, skinData, MapType.Classic);
        }
        else
        {
            StartWithEvent(ClownEvents.Instance.CurrentEvent);
        }
    }

    public void StartWithEvent(SpecialEvent _event, bool isStronger = false)
    {
        // Only these three event names increase a play counter; any other event starts the game
        // without counting.
        switch (_event.EventName)
        {
            case "EasterEvent":
                ScoreManager.PlayEasterXTimes++;
                break;
            
            case "HalloweenEvent":
                ScoreManager.PlayHalloweenXTimes++;
                break;

            case "WinterEvent":
                ScoreManager.PlayWinterXTimes++;
                break;

            default:
                break;
        }
        
        GameManager.Instance.EventPlay = true;
        GameManager.Instance.StartGame(GameMode.ClosingBorder, isStronger, skinData, MapGenerator.Instance.GetMapType(ClownEvents.Instance.CurrentEvent.EventName));
    }

    private void AdManager_OnTryAdWatched(string adUnitId, string from, AdResult result)
    {
        // Every subscriber receives every rewarded result, so results from other placements, such
        // as Revive, are ignored.
        if (from.Equals(AdUtilities.RewardedAd.TrySkin.ToString()))
        {
            if (result == AdResult.REWARD)
            {
                AnalyticUtility.SendEvent("AD_Try");
                AnalyticUtility.LogUI_PopupEvent("AD_Try", string.Empty);

                StartGameWithSkin();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
