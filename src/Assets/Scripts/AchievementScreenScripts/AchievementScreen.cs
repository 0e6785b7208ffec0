/*
 * Achievement screen that wires the close button, initializes its panels, and on each show fills
 * the achievement, ranking and currency panels and the event collectable counters. It pools 50
 * star objects created in Awake. PlayCollectedStarAnim moves stars from the free list to the
 * active list one every 0.05 s, and Update returns finished ones. HideScreen stops and returns all
 * stars at once. A currency panel animation plays alongside, guarded by a flag so overlapping
 * collects do not restart it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AchievementScreen : UIScreen
{
    public Button closeButton;
    public RankingPanel RankingPanel;
    public AchievementPanel AchievementPanel;
    public CurrencyPanel CurrencyPanel;
    public GameObject WebGlLock;
    public Button LockClose;
    public Button googlePlayButton;
    public Button appStoreButton;

    public GameObject AnimStarPrefab;
    public GameObject AnimStarContainer;
    public RectTransform StarCurrencyImage;

    /// <summary>
    /// Flight target for stars: 1.6 units right of the currency panel. It is fixed in Awake, so it
    /// does not follow the panel if the panel moves later.
    /// </summary>
    Vector3 starEndPos;
    /// <summary>
    /// Each pooled star sits in exactly one of these two lists; every move between them removes it
    /// from one and adds it to the other.
    /// </summary>
    List<StarAnim> _activeStars = new List<StarAnim>();
    List<StarAnim> _deActiveStars = new List<StarAnim>();
    Animator currencyInfoAnimator;
    WaitForEndOfFrame wfef = new WaitForEndOfFrame();

    public TextMeshProUGUI easterEggText;
    public TextMeshProUGUI goldenEggText;
    public TextMeshProUGUI halloweenCandyText;
    bool isAnimationPlaying;

    void Awake()
    {
        closeButton.onClick.AddListener(() =>
        {
            UIScreenController.Instance.OpenMenuScreen();
        });

        currencyInfoAnimator = CurrencyPanel.GetComponent<Animator>();

        // Capacity is 50 stars in flight. When all are active, further stars in CollectedStarAnim
        // are skipped but the delay still runs.
        FillAnimStarPool(50);

        // Panels are initialized here, before ShowScreen calls their ShowPanel methods, which rely
        // on it.
        RankingPanel.Initialize();
        AchievementPanel.Initialize();

        starEndPos = new Vector3(CurrencyPanel.transform.position.x + 1.6f, CurrencyPanel.transform.position.y, CurrencyPanel.transform.position.z);
    }

    protected override void ShowScreen()
    {
        base.ShowScreen();
        AchievementPanel.ShowPanel();
        RankingPanel.ShowPanel();
        CurrencyPanel.ShowPanel();
        EasterEggIndicator();
    }

    void Update()
    {
        if (_activeStars.Count > 0)
        {
            // Finished stars are copied to a separate list first, because removing from
            // _activeStars while enumerating it directly would throw.
            var list = _activeStars.Where(s => s.isCompleted == true).ToList();

            foreach (var star in list)
            {
                if (star.isCompleted == true)
                {
                    star.StopStarAnim();
                    _activeStars.Remove(star);
                    _deActiveStars.Add(star);
                }
            }
        }
    }

    protected override void HideScreen()
    {
        base.HideScreen();

        if (_activeStars.Count > 0)
        {
            // Copied for the same reason: the loop removes from _activeStars.
            var list = _activeStars.ToList();

            foreach (var star in list)
            {
                star.StopStarAnim();
                _activeStars.Remove(star);
                _deActiveStars.Add(star);
            }
        }
        // Resets the currency icon's scale and rotation and clears the flag, so the next collect
        // can start CurrencyChangeAnimation again.
        StarCurrencyImage.localScale = new Vector3(1, 1, 1);
        StarCurrencyImage.rotation = Quaternion.identity;
        isAnimationPlaying = false;
    }

    // Yıldız animasyonu için aktif edilen objeler toplanır.
    void FillAnimStarPool(int count)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject star = Instantiate(AnimStarPrefab, Vector3.zero, Quaternion.identity, AnimStarContainer.transform);
            star.SetActive(false);
            _deActiveStars.Add(star.GetComponent<StarAnim>());
        }
    }

    // Gönderilen miktar kadar yıldız animasyonu başlatılıyor.
    public IEnumerator CollectedStarAnim(Vector3 startPos, Vector3 endPos, int collectedCount)
    {
        // 50 milisaniyede bir yıldız objesi aktif ediliyor ve animasyonu başlatılıyor.
        for (int i = 0; i < collectedCount; i++)
        {
            // When the pool is empty, this star is skipped but the 0.05 s wait still happens.
            if (_deActiveStars.Count > 0)
            {
                StarAnim star = _deActiveStars[0];
                _deActiveStars.Remove(star);
                _activeStars.Add(star); 
                star.SetPositions(startPos, endPos);
                star.gameObject.SetActive(true);
            }
            yield return new WaitForSeconds(0.05f);
        }
    }

    // Hedeflenen miktar ile Currency artışı başlatılıyor.
    public void PlayCollectedStarAnim(Vector3 startPos, int collectedCount)
    {
        // Large rewards are shortened to 5 plus the truncated square root. A reward of 20 gives 9
        // stars and 100 gives 15; counts of 5 or fewer are unchanged.
        if (collectedCount > 5)
        {
            collectedCount = 5 + (int)Mathf.Sqrt(collectedCount);
        }
        if (isAnimationPlaying == false)
            StartCoroutine(CurrencyChangeAnimation());
        // Stars always fly to starEndPos, not to a caller-supplied point.
        StartCoroutine(CollectedStarAnim(startPos, starEndPos, collectedCount));
    }

    // CurrencyInfo objesine açtırılıyor ve kapanma zamanı kadar işlem yaptırılıyor.
    IEnumerator CurrencyChangeAnimation()
    {
        isAnimationPlaying = true;
        currencyInfoAnimator.Play("CurrencyInfoChange", -1, 0);
        // Waits one frame so the animator reports the new state's length on the next line.
        yield return wfef;
        yield return new WaitForSeconds(currencyInfoAnimator.GetCurrentAnimatorStateInfo(0).length);
        isAnimationPlaying = false;
    }

    /// <summary>
    /// Shows event collectable counters only while the current event is enabled. The event name
    /// maps to a MapType, and only Easter and Halloween types turn counters on. The Easter and
    /// golden egg counters are hidden first on every show.
    /// </summary>
    private void EasterEggIndicator()
    {
        // oyun içi collectable egg UI
        easterEggText.transform.parent.gameObject.SetActive(false);
        goldenEggText.transform.parent.gameObject.SetActive(false);
        if (ClownEvents.Instance.CurrentEvent.isEnable)
        {
            MapType eventType = MapGenerator.Instance.GetMapType(ClownEvents.Instance.CurrentEvent.EventName);
            string eventTypeName = eventType.ToString();
            // Switches on the enum's name as text, so the case strings must match the MapType
            // member names exactly.
            switch (eventTypeName)
            {
                case "EasterEvent":
                    easterEggText.transform.parent.gameObject.SetActive(true);
                    goldenEggText.transform.parent.gameObject.SetActive(true);
                    easterEggText.text = ScoreManager.TotalCollectedEggCount.ToString();
                    goldenEggText.text = ScoreManager.TotalCollectedGoldenEggCount.ToString();
                    break;

                case "HalloweenEvent":
                    halloweenCandyText.transform.parent.gameObject.SetActive(true);
                    halloweenCandyText.text = ScoreManager.TotalCollectedHalloweenCandyCount.ToString();
                    break;

                default:
                    break;
            }
        }
    }
}
