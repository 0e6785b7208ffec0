/*
 * Runs the match lifecycle as a scene singleton: Awake sets up ad unit ids, analytics hooks and
 * the map sprite, and Start re-checks achievements from the stored totals. A match begins with
 * either StartGame overload, which clears the pooled actors and has MapGenerator build the map;
 * its callback spawns AIs and event creatures and, in ClosingBorder mode, starts the Shrink
 * coroutine. LastProcess4Start then places the player, and at the end ShowResult, UpdateScoreData
 * and FinishGame move the flow through results, saved stats and ads. The shrinking square's size
 * is held in currentAreaSize and currentLivingAreaSize, which other objects read through
 * IsPositionInsideOfArea and the two properties.
 */
using DalraVo.TransportLayer;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake to run; any later copy destroys its own GameObject and leaves this
    /// reference unchanged.
    /// </summary>
    private static GameManager instance;
    public const string IdleMeleeWeaponTag = "IdleMeleeWeapon";
    public const string IdleRangeWeaponTag = "IdleRangeWeapon";
    public const string HealthBoxTag = "HealthBox";
    public const string AmmoBoxTag = "AmmoBox";
    public const string PowerUpBoxTag = "PowerUpBox";
    public const string TreeTag = "Tree";
    public const string SmallTreeTag = "SmallTree";
    public const string WallTag = "Wall";
    public const string HidingTag = "Hiding";
    public const string EggTag = "Egg";
    public const string GoldenEggTag = "GoldenEgg";
    public const string HalloweenCandyTag = "HalloweenCandy";
    public static GameManager Instance { get { return instance; } }

    public delegate void GameActions();

    /// <summary>
    /// Static, so subscribers stay attached across scene reloads and are shared by every instance;
    /// the null check in FireOnGameStart avoids invoking an event with no handlers.
    /// </summary>
    public static event GameActions OnGameStart;
    public void FireOnGameStart()
    {
        if (OnGameStart != null) OnGameStart();
    }

    public static event GameActions OnGameEnd;

    public SpriteRenderer MapSprite;
    public ClosingArea closingArea;

    public PlayerCharacter playerCharacter;

    public GameObject Confetti;

    [HideInInspector]
    public bool EventPlay = false;

    [HideInInspector]
    public bool GameFlag = false;

    [HideInInspector]
    public bool startStrongerFlag = false;

    /// <summary>
    /// Holds the half side length of the shrinking square, while currentAreaSize holds the full
    /// side length; Shrink updates both on every frame.
    /// </summary>
    private float currentLivingAreaSize;
    public float CurrentLivingAreaSize
    {
        get { return currentLivingAreaSize; }
        set { currentLivingAreaSize = value; }
    }

    public List<MeleeWeaponData> MeleeWeapons;
    public List<RangeWeaponData> RangeWeapons;
    /// <summary>
    /// Fixed in Awake from Values.Instance.MapSize and used as the starting half size for Shrink,
    /// ResetBorder and GetRandomPosition.
    /// </summary>
    private float halfSizeOfMap;
    private float currentAreaSize;
    public float CurrentAreaSize
    {
        get { return currentAreaSize; }
    }

    private Coroutine shrinkRoutine;

    /// <summary>
    /// AI count plus one while the player is alive, for example 7 AIs and a living player give 8.
    /// </summary>
    public int characterCountOnField { get { return AIManager.Instance.aiCountOnField + (playerCharacter.IsAlive ? 1 : 0); } }

    private GameMode mode;
    public GameMode Mode
    {
        get { return mode; }
    }

    [HideInInspector]
    public bool screenshotTaken = false;

    private int playerCount;
    public int PlayerCount
    {
        get => playerCount;
        // Every assignment also pushes the value to the game screen's alive counter, so setting it
        // to 1 at match start resets the display too.
        set
        {
            playerCount = value;
            UIScreenController.Instance.gameScreen.SetAliveCount(value);
        }
    }

    private int powerUpCount = 0;
    public int PowerUpCount
    {
        get => powerUpCount;
        private set => powerUpCount = value;
    }

    public bool InitializedForCurrency
    {
        // A missing key reads as 0, so this is false until Start has made the one-time star grant
        // and saved 1.
        get { return PlayerPrefs.GetInt("InitializedForCurrency", 0) == 1; }
        set { PlayerPrefs.SetInt("InitializedForCurrency", value == true ? 1 : 0); }
    }

    public bool isEventPlayActive
    {
        // Unlike the flag above, a missing key defaults to 1, so event play counts as active until
        // something stores false.
        get { return PlayerPrefs.GetInt("isEventPlayActive", 1) == 1 ? true : false; }
        set { PlayerPrefs.SetInt("isEventPlayActive", value == true ? 1 : 0); }
    }

    [HideInInspector]
    public bool firstGamePlayed = false;

    private Coroutine SessionLengthCalculatorRoutine;

    private void Awake()
    {
        // The checks and subscriptions below run only for the kept instance, because a duplicate
        // returns right after destroying itself.
        if (instance == null)
            instance = this;
        else
        {
            Destroy(gameObject);
            return;
        }

        // Takes the first configured rewarded and interstitial unit; both index lookups throw if
        // those lists are empty.
        AdUtilities.RewardedAdUnitId = TransportLayer.MoPubAdManagerConfig.RewardedAdUnits[0].id;
        AdUtilities.InterstitalAdUnitId = TransportLayer.MoPubAdManagerConfig.InterstitialAdUnits[0].id;

        TransportLayer.AdManager.OnInterstitialShowEvent += AdUtilities.HandleInterstitialAdShow;
        TransportLayer.AdManager.OnRewardedVideoShowEvent += AdUtilities.HandleRewardedAdShow;

        TransportLayer.AppTrackingManager.OnInitialized += HandleAppTrackingInitialize;
        SessionCounter.OnSessionCountChanged += HandleSessionChange;

        // Starts the one-minute session timer; HandleSessionChange restarts it only while this
        // handle is non-null.
        if (SessionLengthCalculatorRoutine == null)
        {
            SessionLengthCalculatorRoutine = StartCoroutine(SessionLengthCalculator());
        }

        Application.targetFrameRate = 60;
        MapSprite.transform.localScale = Vector3.one * Values.Instance.GridSize / 2f;
        // The int cast applies to MapSize before the division, so the math is integer: MapSize 100
        // gives 100/4 = 25, times 3 = 75 repeats, and MapSize 50 gives 12 * 3 = 36.
        MapSprite.material.SetInt("RepeatX", (int)Values.Instance.MapSize / 4 * 3);
        MapSprite.material.SetInt("RepeatY", (int)Values.Instance.MapSize / 4 * 3);
        halfSizeOfMap = Values.Instance.MapSize / 2f;
        currentAreaSize = Values.Instance.MapSize;
        // Counts the names declared in PowerUpType, one per power-up kind.
        PowerUpCount = System.Enum.GetNames(typeof(PowerUpType)).Length;

    }

    private void Start()
    {
        // Sets up notifications again only when first-time setup has already happened and the
        // manager is not ready yet.
        if (DataManager.NotificationInitializedFirstTime == true && TransportLayer.NotificationManager.IsInitialized() == false)
        {
            TransportLayer.Instance.InitializeNotificationManager();
        }

        SkinCollection.Instance.DailyPlayCalculation();
        SkinCollection.Instance.CheckItems();

        // IndexList is filled by the two skin calls above, so the congrats screen opens only when
        // those calls left entries in it.
        if (SkinCollection.Instance.IndexList.Count > 0)
        {
            UIScreenController.Instance.OpenCongratsScreen();
        }

        // Check if there is any completed trophies and update trophies
        DalraVo.Achievement.AchievementSystem.Instance.CheckAchievement(DalraVo.Achievement.AchievementType.TotalPlayTime, (int)(ScoreManager.TotalPlayTime / 60f));
        // Play time is divided by 60 and truncated, so a stored 150 is passed as 2.
        DalraVo.Achievement.AchievementSystem.Instance.CheckAchievement(DalraVo.Achievement.AchievementType.TotalStarCount, DalraVo.Currency.CurrencyManager.Instance.StarCurrency.TotalAmount);
        DalraVo.Achievement.AchievementSystem.Instance.CheckAchievement(DalraVo.Achievement.AchievementType.TotalVictories, ScoreManager.TotalVictories);
        DalraVo.Achievement.AchievementSystem.Instance.CheckAchievement(DalraVo.Achievement.AchievementType.BestKillCount, ScoreManager.BestKill);
        DalraVo.Achievement.AchievementSystem.Instance.CheckAchievement(DalraVo.Achievement.AchievementType.BestVictoryTime, (int)ScoreManager.BestVictoryTime);
        DalraVo.Achievement.AchievementSystem.Instance.CheckAchievement(DalraVo.Achievement.AchievementType.SecondPlace, ScoreManager.SecondPlaceCount);
        DalraVo.Achievement.AchievementSystem.Instance.CheckAchievement(DalraVo.Achievement.AchievementType.ThirdPlace, ScoreManager.ThirdPlaceCount);
        DalraVo.Achievement.AchievementSystem.Instance.CheckAchievement(DalraVo.Achievement.AchievementType.TotalKillCount, ScoreManager.TotalKillCount);

        // Grants stars equal to the saved victory count once per install, then saves the flag so
        // later launches skip this.
        if (!InitializedForCurrency)
        {
            DalraVo.Currency.CurrencyManager.Instance.StarCurrency.Earn(ScoreManager.TotalVictories);
            InitializedForCurrency = true;
        }
    }

    [HideInInspector]
    public bool isBackgroundGameActive;
    [HideInInspector]
    public bool isGameStarted;

    /// <summary>
    /// Begins a match with the player's selected skin; the overload below is the same except that
    /// it sets a trial skin for LastProcess4Start to use.
    /// </summary>
    public void StartGame(GameMode gameMode, bool isStartStronger, MapType mapType = MapType.Classic)
    {
        if (PatrollingCamera.Instance.isPatrolling)
        {
            PatrollingCamera.Instance.StopCamPatrol();
        }

        firstGamePlayed = true;

        DataManager.TotalPlayCount += 1;
        AppTrackingAnalyticUtility.TotalPlayCountEvent(DataManager.TotalPlayCount);

        isBackgroundGameActive = false;
        isGameStarted = true;

        // Reads mode before it is overwritten, so only a coroutine left by a previous
        // ClosingBorder match is stopped, and a new one can start without two shrinks running.
        if (mode == GameMode.ClosingBorder && shrinkRoutine != null)
        {
            StopCoroutine(shrinkRoutine);
            shrinkRoutine = null;
        }

        mode = gameMode;
        startStrongerFlag = isStartStronger;

        isTrySkin = false;

        UIScreenController.Instance.OpenLoadingScreen();

        // Returns every pooled actor before the new map is built, so nothing from the previous
        // match or the background game is left on the field.
        AIManager.Instance.ReturnAll();
        ZombieManager.Instance.ReturnAll();
        ChickenManager.Instance.ReturnAll();
        BunnyManager.Instance.ReturnAll();
        CandyBagManager.Instance.ReturnAll();
        YetiManager.Instance.ReturnAll();
        CandyPool.Instance.ReturnAll();

        // The lambda runs once the map is ready; the counts, spawns and shrink start wait on it,
        // so nothing spawns on a half-built map.
        MapGenerator.Instance.CreateMap(mapType, () =>
        {
            PlayerCount = 1;
            if (mode == GameMode.ClosingBorder)
            {
                AIManager.Instance.Spawn(Values.Instance.AiCount);
                // Passes the map type's name, so only a MapType whose name equals one of
                // Spawn4Event's case strings spawns extra creatures.
                Spawn4Event(mapType.ToString());
                shrinkRoutine = StartCoroutine(Shrink());
            }
            else
            {
                AIManager.Instance.Spawn(Values.Instance.AiCount);
                Spawn4Event(mapType.ToString());
            }

            // Preloads both ad types during the match so FinishGame can show an interstitial if
            // one is ready.
            TransportLayer.AdManager.RequestRewardedVideo(AdUtilities.RewardedAdUnitId);
            TransportLayer.AdManager.RequestInterstitialAd(AdUtilities.InterstitalAdUnitId);

        });
    }

    private bool isTrySkin;
    private SkinSprites trySkin;

    /// <summary>
    /// Same sequence as the overload above; isTrySkin and the stored skin make LastProcess4Start
    /// dress the player in this skin instead of the saved selection.
    /// </summary>
    public void StartGame(GameMode gameMode, bool isStartStronger, SkinSprites trySkin, MapType mapType = MapType.Classic)
    {
        if (PatrollingCamera.Instance.isPatrolling)
        {
            PatrollingCamera.Instance.StopCamPatrol();
        }

        firstGamePlayed = true;

        DataManager.TotalPlayCount += 1;
        AppTrackingAnalyticUtility.TotalPlayCountEvent(DataManager.TotalPlayCount);

        isBackgroundGameActive = false;
        isGameStarted = true;

        if (mode == GameMode.ClosingBorder && shrinkRoutine != null)
        {
            StopCoroutine(shrinkRoutine);
            shrinkRoutine = null;
        }

        mode = gameMode;
        startStrongerFlag = isStartStronger;

        isTrySkin = true;
        this.trySkin = trySkin;
        UIScreenController.Instance.OpenLoadingScreen();

        AIManager.Instance.ReturnAll();
        ZombieManager.Instance.ReturnAll();
        ChickenManager.Instance.ReturnAll();
        BunnyManager.Instance.ReturnAll();
        CandyBagManager.Instance.ReturnAll();
        YetiManager.Instance.ReturnAll();
        CandyPool.Instance.ReturnAll();

        MapGenerator.Instance.CreateMap(mapType, () =>
        {
            PlayerCount = 1;
            if (mode == GameMode.ClosingBorder)
            {
                AIManager.Instance.Spawn(Values.Instance.AiCount);
                Spawn4Event(mapType.ToString());
                shrinkRoutine = StartCoroutine(Shrink());
            }
            else
            {
                AIManager.Instance.Spawn(Values.Instance.AiCount);
                Spawn4Event(mapType.ToString());
            }

            TransportLayer.AdManager.RequestRewardedVideo(AdUtilities.RewardedAdUnitId);
            TransportLayer.AdManager.RequestInterstitialAd(AdUtilities.InterstitalAdUnitId);

        });
    }

    /// <summary>
    /// Places the player at a random point at least 4 units in from the map edge, with the trial or
    /// selected skin chosen by the flag the StartGame overload set.
    /// </summary>
    public void LastProcess4Start()
    {
        if (!isTrySkin)
            playerCharacter.Initialize(GetRandomPosition(4), Values.Instance.PlayerName,
                                   SkinStoreManager.Instance.GetSelectedSkin()
                                  , DalraVo.Ranking.RankingManager.CurrentRank.rankBadge);
        else
            playerCharacter.Initialize(GetRandomPosition(4), Values.Instance.PlayerName,
                                 trySkin
                                , DalraVo.Ranking.RankingManager.CurrentRank.rankBadge);

        // Clears the flag after granting the power-ups, so the bonus applies to one match only.
        if (startStrongerFlag)
        {
            playerCharacter.GetAllPowerUps(Values.Instance.StartStrongerPowerUpCount);
            startStrongerFlag = false;
        }
    }

    public void FinishGame()
    {
        UIScreenController.Instance.OpenMenuScreen();
        // Shows an interstitial only if one has finished loading; otherwise the player simply
        // returns to the menu.
        if (TransportLayer.AdManager.IsInterstitialReady(AdUtilities.InterstitalAdUnitId)) TransportLayer.AdManager.ShowInterstitialAd(AdUtilities.InterstitalAdUnitId);
    }

    public void ShowResult()
    {
        UIScreenController.Instance.OpenResultScreen();
        if (OnGameEnd != null) OnGameEnd();
    }

    /// <summary>
    /// Linear search by type that returns a new MeleeWeaponData built from the match; an unknown
    /// type falls back to the first entry, and an empty list throws on that index.
    /// </summary>
    public MeleeWeaponData GetMeleeWeapon(MeleeWeaponType type)
    {
        for (int i = 0; i < MeleeWeapons.Count; i++)
        {
            if (MeleeWeapons[i].type == type) return new MeleeWeaponData(MeleeWeapons[i]);
        }

        return new MeleeWeaponData(MeleeWeapons[0]);
    }

    /// <summary>
    /// Same lookup as GetMeleeWeapon: first matching type, else the first entry, and an empty list
    /// throws.
    /// </summary>
    public RangeWeaponData GetRangeWeapon(RangeWeaponType type)
    {
        for (int i = 0; i < RangeWeapons.Count; i++)
        {
            if (RangeWeapons[i].type == type) return new RangeWeaponData(RangeWeapons[i]);
        }

        return new RangeWeaponData(RangeWeapons[0]);
    }

    /// <summary>
    /// Picks each axis uniformly inside the map square shrunk by distanceFromEdge on every side;
    /// with halfSizeOfMap 50 and distance 4, both coordinates fall in -46 to 46.
    /// </summary>
    public Vector2 GetRandomPosition(float distanceFromEdge = 0f)
    {
        return new Vector2(Random.Range(-halfSizeOfMap + distanceFromEdge, halfSizeOfMap - distanceFromEdge),
            Random.Range(-halfSizeOfMap + distanceFromEdge, halfSizeOfMap - distanceFromEdge));
    }

    public float GetShrinkAmount()
    {
        return 0.01f;
    }

    /// <summary>
    /// Strict bounds on a square centred on the origin, so a point exactly on the border counts as
    /// outside; with currentAreaSize 40, x and y must lie strictly between -20 and 20.
    /// </summary>
    public bool IsPositionInsideOfArea(Vector3 position)
    {
        return position.x > -currentAreaSize / 2 && position.x < currentAreaSize / 2 &&
                position.y > -currentAreaSize / 2 && position.y < currentAreaSize / 2;
    }

    IEnumerator Shrink(bool withoutPlayer = false)
    {
        var halfSize = halfSizeOfMap;
        currentAreaSize = Values.Instance.MapSize;

        // Spreads the shrink from the full half size down to MinShrinkSize across ShrinkDuration
        // seconds of active shrinking, with pauses not counted.
        float shrinkAmount = (halfSize - Values.Instance.MinShrinkSize) / (60f * Values.Instance.ShrinkDuration);
        Vector3[] position = new Vector3[4];
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        WaitForSeconds waitWithTime = new WaitForSeconds(Values.Instance.ShrinkWaitTime);

        UIScreenController.Instance.gameScreen.SetAreaIndicatorPergentage(100);
        float currentTime = Time.time;
        bool timerCondition = Values.Instance.ShrinkTime > 0;

        // The background variant toggles the background loading overlay once before it starts
        // shrinking.
        if (withoutPlayer == true) MapCreating();

        if (withoutPlayer == false)
        {
            // In a match the border stops once only one player is left or the half size drops
            // below MinShrinkSize.
            while (halfSize >= Values.Instance.MinShrinkSize && PlayerCount > 1)
            {
                // The factor is 60 * deltaTime, so the speed is per second and not per frame: half
                // size 50, minimum 10 and duration 120 give 40 / 7200 ≈ 0.00556, which at 30 fps
                // is about 0.0111 per frame, or 0.333 per second, reaching 10 after 120 s.
                halfSize -= shrinkAmount * (60f / (1 / Time.deltaTime));
                currentLivingAreaSize = halfSize;
                currentAreaSize = halfSize * 2;

                // Corners go in order bottom-left, bottom-right, top-left, top-right, the order
                // ClosingArea.SetInnerSize receives here and in ResetBorder.
                position[0].Set(-halfSize, -halfSize, 0);
                position[1].Set(halfSize, -halfSize, 0);
                position[2].Set(-halfSize, halfSize, 0);
                position[3].Set(halfSize, halfSize, 0);

                closingArea.SetInnerSize(position);

                UIScreenController.Instance.gameScreen.SetAreaIndicatorPergentage(currentAreaSize / Values.Instance.MapSize * 100);
                yield return wait;

                // Shrinks for ShrinkTime seconds, then holds for ShrinkWaitTime; the timer is
                // reset after the wait, so the next shrink phase is measured from the end of the
                // pause.
                if (Time.time - currentTime >= Values.Instance.ShrinkTime)
                {
                    yield return waitWithTime;
                    currentTime = Time.time;
                }
            }
        }
        else
        {
            // Without a player the loop runs until the minimum size alone, and restarts the
            // patrolling camera whenever it is not patrolling.
            while (halfSize >= Values.Instance.MinShrinkSize)
            {
                halfSize -= shrinkAmount * (60f / (1 / Time.deltaTime));
                currentLivingAreaSize = halfSize;
                currentAreaSize = halfSize * 2;

                position[0].Set(-halfSize, -halfSize, 0);
                position[1].Set(halfSize, -halfSize, 0);
                position[2].Set(-halfSize, halfSize, 0);
                position[3].Set(halfSize, halfSize, 0);

                closingArea.SetInnerSize(position);

                if (PatrollingCamera.Instance.isPatrolling == false)
                {
                    PatrollingCamera.Instance.StartCamPatrol();
                }

                yield return wait;

                if (Time.time - currentTime >= Values.Instance.ShrinkTime)
                {
                    yield return waitWithTime;
                    currentTime = Time.time;
                }
            }
        }
    }

    /// <summary>
    /// Puts the border back to the full map square and the indicator back to 100 percent at once,
    /// without touching the shrink coroutine.
    /// </summary>
    public void ResetBorder()
    {
        var halfSize = halfSizeOfMap;
        currentAreaSize = Values.Instance.MapSize;

        Vector3[] position = new Vector3[4];

        UIScreenController.Instance.gameScreen.SetAreaIndicatorPergentage(100);
        position[0].Set(-halfSize, -halfSize, 0);
        position[1].Set(halfSize, -halfSize, 0);
        position[2].Set(-halfSize, halfSize, 0);
        position[3].Set(halfSize, halfSize, 0);

        closingArea.SetInnerSize(position);
    }

    /// <summary>
    /// Adds the last match into the saved totals and bests, checks the related achievements and
    /// sends the results to analytics; it reads ScoreManager's Last values, so those must already
    /// hold this match's results.
    /// </summary>
    public void UpdateScoreData()
    {
        ScoreManager.TotalKillCount += ScoreManager.LastKill;

        if (EventPlay == true)
        {
            ScoreManager.TotalEventKillCount += ScoreManager.LastKill;
        }

        AnalyticUtility.SetKillDimension(ScoreManager.TotalKillCount);
        SocialPlatformUtilities.SendTotalKills(ScoreManager.TotalKillCount);

        if (ScoreManager.LastKill > ScoreManager.BestKill)
        {
            ScoreManager.BestKill = ScoreManager.LastKill;
        }

        // A lower rank is better, so the best rank is replaced only when the last rank is smaller.
        if (ScoreManager.BestRank > ScoreManager.LastRank)
        {
            ScoreManager.BestRank = ScoreManager.LastRank;
        }

        AnalyticUtility.SetTimeDimension((int)ScoreManager.LastSurviveTime);

        ScoreManager.TotalPlayTime += ScoreManager.LastSurviveTime;

        if (ScoreManager.LastRank == 1)
        {
            ScoreManager.TotalVictories++;

            // A victory counts as a snow win only while event play is active and the current
            // event's name is exactly "WinterEvent".
            if (isEventPlayActive == true && ClownEvents.Instance.CurrentEvent.EventName.Equals("WinterEvent"))
            {
                ScoreManager.TotalVictoriesOnSnow++;

                DalraVo.Achievement.AchievementSystem.Instance.CheckAchievement(DalraVo.Achievement.AchievementType.TotalVictoriesOnSnow, ScoreManager.TotalVictoriesOnSnow);
            }

            DalraVo.Achievement.AchievementSystem.Instance.CheckAchievement(DalraVo.Achievement.AchievementType.TotalVictories, ScoreManager.TotalVictories);

            AnalyticUtility.SendEvent("GD_Player_GameResult_Victory");
            AnalyticUtility.LogGD_PlayerEvent("GameResult", "Victory");

            AnalyticUtility.SetVictoryDimension(ScoreManager.TotalVictories);
            SocialPlatformUtilities.SendTotalVictories(ScoreManager.TotalVictories);

            // A shorter winning time is better, so it is saved, reported and checked only when it
            // beats the stored best.
            if (ScoreManager.LastSurviveTime < ScoreManager.BestVictoryTime)
            {
                ScoreManager.BestVictoryTime = ScoreManager.LastSurviveTime;

                SocialPlatformUtilities.SendBestVictoryTime((int)ScoreManager.LastSurviveTime);

                DalraVo.Achievement.AchievementSystem.Instance.CheckAchievement(DalraVo.Achievement.AchievementType.BestVictoryTime, (int)ScoreManager.BestVictoryTime);
            }
        }
        else if (ScoreManager.LastRank == 2)
        {
            ScoreManager.SecondPlaceCount++;

            DalraVo.Achievement.AchievementSystem.Instance.CheckAchievement(DalraVo.Achievement.AchievementType.SecondPlace, ScoreManager.SecondPlaceCount);
        }
        else if (ScoreManager.LastRank == 3)
        {
            ScoreManager.ThirdPlaceCount++;

            DalraVo.Achievement.AchievementSystem.Instance.CheckAchievement(DalraVo.Achievement.AchievementType.ThirdPlace, ScoreManager.ThirdPlaceCount);
        }

        ScoreManager.TotalPowerUpCount += ScoreManager.LastPowerUpCount;

        if (ScoreManager.LastPowerUpCount > ScoreManager.BestPowerUpCount)
        {
            ScoreManager.BestPowerUpCount = ScoreManager.LastPowerUpCount;
        }

        AnalyticUtility.SendEvent("GD_Player_GameResult_KillCount", ScoreManager.LastKill);
        AnalyticUtility.LogGD_PlayerEvent("GameResult", "KillCount", ScoreManager.LastKill);

        AnalyticUtility.SendEvent("GD_Player_GameResult_Rank", ScoreManager.LastRank);
        AnalyticUtility.LogGD_PlayerEvent("GameResult", "Rank", ScoreManager.LastRank);

        AnalyticUtility.SendEvent("GD_Player_GameResult_SurvivalTime", ScoreManager.LastSurviveTime);
        AnalyticUtility.LogGD_PlayerEvent("GameResult", "SurvivalTime", ScoreManager.LastSurviveTime);

        AnalyticUtility.SendEvent("GD_Player_GameResult_PowerUpCount", ScoreManager.LastPowerUpCount);
        AnalyticUtility.LogGD_PlayerEvent("GameResult", "PowerUpCount", ScoreManager.LastPowerUpCount);
    }

    [HideInInspector]
    public bool isMapCreationActive = false;

    /// <summary>
    /// Toggles on each call: the first shows the background loading overlay in a dark colour with
    /// alpha 1, the next starts it again with alpha 0, so calls must come in pairs.
    /// </summary>
    public void MapCreating()
    {
        if (!isMapCreationActive)
        {
            isMapCreationActive = true;
            UIScreenController.Instance.menuScreen.StartBackgroundLoading(new Color(19f / 255f, 27f / 255f, 36f / 255f, 1f));
        }
        else
        {
            isMapCreationActive = false;
            UIScreenController.Instance.menuScreen.StartBackgroundLoading(new Color(19f / 255f, 27f / 255f, 36f / 255f, 0f));
        }
    }


    /// <summary>
    /// Any name that matches no case spawns no extra creatures.
    /// </summary>
    private void Spawn4Event(string eventName)
    {
        switch (eventName)
        {
            case "EasterEvent":
                BunnyManager.Instance.Spawn(Values.Instance.BunnyCount);
                break;

            case "HalloweenEvent":
                ZombieManager.Instance.Spawn(Values.Instance.ZombieCount);
                CandyBagManager.Instance.Spawn(Values.Instance.CandyBagCount);
                break;

            case "WinterEvent":
                YetiManager.Instance.Spawn(Values.Instance.CandyBagCount);
                break;
        }
    }

    public void FireConfetti()
    {
        Confetti.SetActive(true);
    }

    public void ResetConfetti()
    {
        Confetti.SetActive(false);
    }

    #region APP TRACKING ANALYTICS

    /// <summary>
    /// Sends a session event on every tracking init, and sends zero baselines for the ad, active
    /// day and play count events only on the first init ever, guarded by a saved flag.
    /// </summary>
    private void HandleAppTrackingInitialize()
    {
        AppTrackingAnalyticUtility.AppSessionEvent();

        if (AppTrackingAnalyticUtility.IsAppTrackingInitializedFirstTime == false)
        {
            AppTrackingAnalyticUtility.IsAppTrackingInitializedFirstTime = true;

            AppTrackingAnalyticUtility.InterstitialAdCountEvent(0);
            AppTrackingAnalyticUtility.RewardedAdCountEvent(0);
            AppTrackingAnalyticUtility.ActiveDayEvent(0);
            AppTrackingAnalyticUtility.TotalPlayCountEvent(0);
        }
    }

    private void HandleSessionChange()
    {
        // A stored 0 means no first-open time yet, so the first session records now and sends no
        // active-day event.
        if (DataManager.FirstOpenedDateAsMilliseconds == 0)
        {
            DataManager.FirstOpenedDateAsMilliseconds = Utilities.GetUTCTimeAsMilliseconds();
        }
        else
        {
            // Reports whole days since first open, from the UTC millisecond difference.
            AppTrackingAnalyticUtility.ActiveDayEvent(Utilities.ConvertMillisecondsToDays(Utilities.GetUTCTimeAsMilliseconds() - DataManager.FirstOpenedDateAsMilliseconds));
        }

        // Restarts the minute counter so session length counts from zero for the new session; if
        // the routine was never started nothing is restarted.
        if (SessionLengthCalculatorRoutine != null)
        {
            StopCoroutine(SessionLengthCalculatorRoutine);

            SessionLengthCalculatorRoutine = StartCoroutine(SessionLengthCalculator());
        }
    }

    /// <summary>
    /// Uses real time, so pausing through Time.timeScale does not stop it, and it reports the
    /// running minute total 1, 2, 3 and so on until stopped.
    /// </summary>
    IEnumerator SessionLengthCalculator()
    {
        int minuteValue = 0;

        while (true)
        {
            yield return new WaitForSecondsRealtime(60); // every min

            minuteValue += 1;
            AppTrackingAnalyticUtility.AppTimeEvent(minuteValue);
        }
    }

    #endregion

    [HideInInspector]
    public bool isMenuGameSeqActive = false;

    /// <summary>
    /// Returns true in every case, so callers never get a false result from this check.
    /// </summary>
    public bool AdDeviceCheck()
    {
        return true;
    }
}
