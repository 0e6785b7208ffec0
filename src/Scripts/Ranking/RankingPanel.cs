/*
 * Drives the rank screen: the current badge and title, a row of badge slots for one rank set, and
 * either a message with the stars still needed or a button to claim the next rank. ShowPanel fills
 * everything from RankingManager, while star currency changes, subscribed only while enabled,
 * refresh the message and button. Pressing the button, wired by Initialize, sets the new rank,
 * refreshes the slots, title and message, and plays a two-stage badge animation that blocks
 * further presses until it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DalraVo.Currency;
using DalraVo.Ranking;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Button = UnityEngine.UI.Button;
using Image = UnityEngine.UI.Image;

public class RankingPanel : MonoBehaviour
{
    public TextMeshProUGUI RankTitle;
    
    public TextMeshProUGUI NextRankInfo;
    public Button NextRankButton;
   
    public Image RankImage;
    public TextMeshProUGUI BadgeSetTitle;

    public Image[] ClosedBadges;

    public Animator RankBadgeAnim;
    public Animator RankLightAnim;
    private bool isAnimationPlaying = false;
    
    private WaitForEndOfFrame wfef = new WaitForEndOfFrame();

  

    /// <summary>
    /// Each call adds another listener, so it is meant to run once.
    /// </summary>
    public void Initialize()
    {
        NextRankButton.onClick.AddListener(UpgradeRank);
    }
    
    private void OnEnable()
    {
        CurrencyManager.OnStarCurrencyChanged += Handle_StarCountChanges;
    }
    private void OnDisable()
    {
       
        CurrencyManager.OnStarCurrencyChanged -= Handle_StarCountChanges;
        // When the object is deactivated the badge coroutine stops mid-way, so the image scale,
        // light alpha and playing flag it may have left set are restored here.
        RankImage.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
        RankLightAnim.GetComponent<CanvasGroup>().alpha = 0;
        isAnimationPlaying = false;
    }

   public void ShowPanel()
   {
       
       
       
       RankImage.color = new Color(1, 1, 1, 1);
       NextBadgeInfo();
       DistributeRankPieces();

       RankTitle.text = RankingManager.CurrentRank.subRankName;
                  
       // A current rank with no badge is treated as unranked: the next rank's badge is shown
       // tinted black.
       if (RankingManager.CurrentRank.rankBadge != null)
           RankImage.sprite = RankingManager.CurrentRank.rankBadge;
       else
       {
           RankImage.color = new Color(0, 0, 0, 1);
           RankTitle.text = "Unranked";
           RankImage.sprite = RankingManager.Instance.GetNextRank().rankBadge;
       }
       
       
   }

   private void DistributeRankPieces()
   {
       SubRank currentBadge = RankingManager.CurrentRank;
       
       // Picks which rank's set fills the slots: the current rank's set when the next sub-rank is
       // in the same rank or when the player is on the last rank, otherwise the next rank's set.
       if (currentBadge.RankName == RankingManager.Instance.GetNextRank().RankName)
       {
           // Single throws unless exactly one rank has this name.
           var currentRank = RankingManager.Instance.LevellingData.Ranking.Single(r => r.name == RankingManager.CurrentRank.RankName);

           var subRanks = currentRank.subRanks;
           BadgeSetTitle.text = RankingManager.CurrentRank.RankName + " Set";
           for (int i = 0; i < ClosedBadges.Length; ++i)
           {
               // A slot is black while its subRankId is above the player's RankID and white once
               // reached; for RankID 4 and ids 3, 4, 5, 6 the slots read white, white, black,
               // black. subRanks is indexed by slot, so it needs at least as many entries as
               // ClosedBadges.
               if (subRanks[i].subRankId > RankingManager.RankID)
               {
                   ClosedBadges[i].color = Color.black;
               }
               else
               {
                   ClosedBadges[i].color = Color.white;
               }
              
               ClosedBadges[i].sprite = subRanks[i].rankBadge;
           }
       }
       else if (RankingManager.RankID + 1 == RankingManager.Instance.LevellingData.RankCount)
       {
           var lastRank = RankingManager.Instance.LevellingData.Ranking.Single(r => r.name == RankingManager.CurrentRank.RankName);
           var subRanks = lastRank.subRanks;
           BadgeSetTitle.text = RankingManager.CurrentRank.RankName + " Set";
           for (int i = 0; i < ClosedBadges.Length; ++i)
           {
               if (subRanks[i].subRankId > RankingManager.RankID)
               {
                   ClosedBadges[i].color = Color.black;
               }
               else
               {
                   ClosedBadges[i].color = Color.white;
               }
              
               ClosedBadges[i].sprite = subRanks[i].rankBadge;
           }
       }
       else
       {
           var nextRank = RankingManager.Instance.LevellingData.Ranking.Single(r => r.name == RankingManager.Instance.GetNextRank().RankName);
           var subRanks = nextRank.subRanks;
           BadgeSetTitle.text = RankingManager.Instance.GetNextRank().RankName + " Set";
           for (int i = 0; i < ClosedBadges.Length; ++i)
           {
               if (subRanks[i].subRankId > RankingManager.RankID)
               {
                   ClosedBadges[i].color = Color.black;
               }
               else
               {
                   ClosedBadges[i].color = Color.white;
               }
               ClosedBadges[i].sprite = subRanks[i].rankBadge;
           }
       }
   }
    private void Handle_StarCountChanges(int count)
    {
        NextBadgeInfo();
    }
    
    private void UpgradeRank()
    {
        if (!isAnimationPlaying)
        {
            // The rank is set first so the refreshes below, the badge coroutine and the analytic
            // all read the new rank.
            RankingManager.Instance.SetRank(RankingManager.Instance.Remaining4NextLevel(CurrencyManager.Instance.StarCurrency.TotalAmount));
            DistributeRankPieces();
            RankTitle.text = RankingManager.CurrentRank.subRankName;
            NextBadgeInfo();
            StartCoroutine(BadgeAnimation());
            RankingManager.Instance.SendAnalytic(RankingManager.RankID);
        }
       
    }
    private void NextBadgeInfo()
    {
        if (RankingManager.Instance.LevellingData.RankCount - 1 == RankingManager.RankID)
        {
            NextRankInfo.text = "Next rank is coming soon";
        }
        else
        {
            
            NextRankInfo.text = string.Format("You need <color=#FFD447FF>{0} <color=#FFFFFFFF>stars for next rank", RankingManager.Instance.Remaining4NextLevel(CurrencyManager.Instance.StarCurrency.TotalAmount).ToString());
        }

        // Exactly one of the message and the button is visible: the button when CanOpenABadge
        // accepts the current star total.
        if (RankingManager.Instance.CanOpenABadge(CurrencyManager.Instance.StarCurrency.TotalAmount))
        {
            NextRankInfo.gameObject.SetActive(false);
            NextRankButton.gameObject.SetActive(true);
        }
        else
        {
            NextRankInfo.gameObject.SetActive(true);
            NextRankButton.gameObject.SetActive(false);
        }
        
    }
    
    //coroutine
    private IEnumerator BadgeAnimation()
    {

        isAnimationPlaying = true;
        RankBadgeAnim.Play("FadeOutBadge", -1,0f);
        // Waits a frame so the animator has entered the state just played before its length is
        // read for the wait.
        yield return wfef;
        yield return new WaitForSeconds(RankBadgeAnim.GetCurrentAnimatorStateInfo(0).length);
        
        // Resets the colour so a black unranked tint, if shown, gives way to the new badge.
        RankImage.color = new Color(1, 1, 1, 1);
        RankImage.sprite = RankingManager.CurrentRank.rankBadge;
        RankLightAnim.Play("LightOpen",-1,0f);
        RankBadgeAnim.Play("NewBadgeAnim");
        yield return wfef;
        yield return new WaitForSeconds(RankBadgeAnim.GetCurrentAnimatorStateInfo(0).length);
        
        isAnimationPlaying = false;
    }
}
