/*
 * Wraps the analytics calls so callers pass plain values: each Log method builds a fresh parameter
 * dictionary and hands it to TransportLayer.AnalyticManager, and each user property or custom
 * dimension method passes the value together with a fixed table of steps or lower bounds. The
 * tables are static and read-only, shared by every call; the AnalyticManager calls turn the raw
 * counts into steps and dimension names. Nothing is kept between calls.
 */
using System.Collections.Generic;
using DalraVo.TransportLayer;

/// <summary>
/// The game's analytic events, user properties and custom dimensions, handed to TransportLayer.AnalyticManager
/// (which sends them only while analytics are enabled, that is with the player's consent).
/// Plain event names go to GameAnalytics; the Log... events carry parameters and go to Firebase and Facebook.
/// </summary>
public static class AnalyticUtility
{
    #region Event Names

    /// <summary>
    /// Event names for the four social buttons of the main menu, sent through the plain SendEvent.
    /// </summary>
    public const string MainMenuFacebook = "UI_Button_MainMenu_Facebook";
    public const string MainMenuTwitter = "UI_Button_MainMenu_Twitter";
    public const string MainMenuYoutube = "UI_Button_MainMenu_Youtube";
    public const string MainMenuInstagram = "UI_Button_MainMenu_Instagram";

    #endregion

    #region Buckets

    // User property values: the highest step not above the value is sent
    static readonly List<int> AdCountSteps = new List<int> { 0, 1, 5, 10, 25, 50, 100, 250, 500 };
    /// <summary>
    /// Both step lists are ascending and start at 0, so every non-negative count has a step; by the
    /// stated rule 30 interstitial ads gives 25, and 7 unlocked skins gives 5.
    /// </summary>
    static readonly List<int> UnlockedSkinSteps = new List<int> { 0, 1, 2, 5, 10, 20, 50 };

    // Custom dimensions: the dimension whose lower bound is the highest one not above the value is set
    static readonly Dictionary<string, int> KillDimensions = new Dictionary<string, int>
    {
        { "Kill_0", 0 }, { "Kill_10", 10 }, { "Kill_50", 50 }, { "Kill_100", 100 }, { "Kill_500", 500 }, { "Kill_1000", 1000 }
    };

    /// <summary>
    /// By the same rule a survival time of 45 falls on Time_30 and one of 400 on Time_300, the
    /// highest bound.
    /// </summary>
    static readonly Dictionary<string, int> TimeDimensions = new Dictionary<string, int>
    {
        { "Time_0", 0 }, { "Time_30", 30 }, { "Time_60", 60 }, { "Time_120", 120 }, { "Time_180", 180 }, { "Time_300", 300 }
    };

    /// <summary>
    /// Victory_0 covers 0 itself; a total of 3 falls on Victory_1.
    /// </summary>
    static readonly Dictionary<string, int> VictoryDimensions = new Dictionary<string, int>
    {
        { "Victory_0", 0 }, { "Victory_1", 1 }, { "Victory_5", 5 }, { "Victory_10", 10 }, { "Victory_50", 50 }, { "Victory_100", 100 }
    };

    #endregion

    #region Events

    public static void SendEvent(string eventName)
    {
        // Only this overload names a platform; the value overload lets AnalyticManager choose.
        TransportLayer.AnalyticManager.SendEvent(eventName, AnalyticPlatform.GameAnalytics);
    }

    public static void SendEvent(string eventName, float value)
    {
        TransportLayer.AnalyticManager.SendEvent(eventName, value);
    }

    public static void LogUI_ButtonEvent(string screen, string button, string item = null)
    {
        var parameters = new Dictionary<string, object> { { "screen", screen }, { "button", button } };
        // A null or empty item leaves the key out entirely rather than sending an empty value.
        if (!string.IsNullOrEmpty(item))
            parameters.Add("item", item);

        TransportLayer.AnalyticManager.SendEvent("UI_Button", parameters);
    }

    public static void LogUI_PopupEvent(string popup, string item)
    {
        var parameters = new Dictionary<string, object> { { "popup", popup } };
        if (!string.IsNullOrEmpty(item))
            parameters.Add("item", item);

        TransportLayer.AnalyticManager.SendEvent("UI_Popup", parameters);
    }

    public static void LogGD_PlayerEvent(string category, string action)
    {
        // Both GD_Player overloads share PlayerParameters, so their keys are category and action
        // in each case.
        TransportLayer.AnalyticManager.SendEvent("GD_Player", PlayerParameters(category, action));
    }

    public static void LogGD_PlayerEvent(string category, string action, float value)
    {
        TransportLayer.AnalyticManager.SendEvent("GD_Player", PlayerParameters(category, action), value);
    }

    public static void LogGD_PlayerAchievementEvent(string achievementId, string status)
    {
        TransportLayer.AnalyticManager.SendEvent("GD_Player_Achievement",
            new Dictionary<string, object> { { "achievement", achievementId }, { "status", status } });
    }

    public static void LogGD_PlayerBadgeEvent(int rankId)
    {
        // The rank id goes in as an int, not as a string.
        TransportLayer.AnalyticManager.SendEvent("GD_Player_Badge", new Dictionary<string, object> { { "badge", rankId } });
    }

    /// <summary>
    /// A kill or a death of the player between two range weapons: the player's and the other character's.
    /// </summary>
    public static void LogGD_PlayerWeaponEvent(string action, string weapon, string opponentWeapon)
    {
        TransportLayer.AnalyticManager.SendEvent("GD_Player_Weapon",
            new Dictionary<string, object> { { "action", action }, { "weapon", weapon }, { "opponent_weapon", opponentWeapon } });
    }

    public static void LogGD_PlayerSkinEvent(string category, string action, string skin)
    {
        var parameters = PlayerParameters(category, action);
        // Add cannot clash here, because PlayerParameters holds only category and action.
        parameters.Add("skin", skin);

        TransportLayer.AnalyticManager.SendEvent("GD_Player_Skin", parameters);
    }

    /// <summary>
    /// Returns a new dictionary on each call, so callers can add keys without touching any other
    /// event's parameters.
    /// </summary>
    static Dictionary<string, object> PlayerParameters(string category, string action)
    {
        return new Dictionary<string, object> { { "category", category }, { "action", action } };
    }

    #endregion

    #region User Properties

    public static void SetInterstitialAdUserProperty(int interstitialAdCount)
    {
        // Interstitial and rewarded counts share AdCountSteps, so both report on the same scale.
        TransportLayer.AnalyticManager.SetUserProperty("InterstitialAdCount", interstitialAdCount, AdCountSteps);
    }

    public static void SetRewardedAdUserProperty(int rewardedAdCount)
    {
        TransportLayer.AnalyticManager.SetUserProperty("RewardedAdCount", rewardedAdCount, AdCountSteps);
    }

    public static void SetUnlockedSkinProperty(int unlockedSkinCount)
    {
        TransportLayer.AnalyticManager.SetUserProperty("UnlockedSkinCount", unlockedSkinCount, UnlockedSkinSteps);
    }

    /// <summary>
    /// The social pages the player opened, one letter each (F, T, Y, I).
    /// </summary>
    public static void SetSocialProperty(string socialPages)
    {
        // Sent without steps: the letter string goes out as it is.
        TransportLayer.AnalyticManager.SetUserProperty("SocialPages", socialPages);
    }

    #endregion

    #region Custom Dimensions

    public static void SetKillDimension(int totalKillCount)
    {
        // Kills, survival time and victories each take their own dimension slot, 01, 02 and 03.
        TransportLayer.AnalyticManager.SetCustomDimension01(totalKillCount, KillDimensions);
    }

    public static void SetTimeDimension(int surviveTime)
    {
        TransportLayer.AnalyticManager.SetCustomDimension02(surviveTime, TimeDimensions);
    }

    public static void SetVictoryDimension(int totalVictories)
    {
        TransportLayer.AnalyticManager.SetCustomDimension03(totalVictories, VictoryDimensions);
    }

    #endregion
}
