/*
 * Persists player progress, ad counters and first-launch flags in PlayerPrefs through static
 * properties, one key per property, with the key text matching the property name. Getters return a
 * fixed default when the key has never been written, and setters write straight through to
 * PlayerPrefs, so the class itself holds no state.
 */
using UnityEngine;

public class DataManager
{
    #region LastDailyPlayDate
    public static string LastDailyPlayDate
    {
        get
        {
            // The string "None" comes back when no date has been stored, so a stored value and the
            // never-set case can be told apart.
            return PlayerPrefs.GetString("LastDailyPlayDate", "None");
        }
        set
        {
            PlayerPrefs.SetString("LastDailyPlayDate", value);
        }
    }
    #endregion

    #region ConsecutiveDailyPlay
    public static int ConsecutiveDailyPlay
    {
        get
        {
            // The default here is 1 rather than 0, so a player with no stored value already counts
            // as having one consecutive day.
            return PlayerPrefs.GetInt("ConsecutiveDailyPlay", 1);
        }
        set
        {
            PlayerPrefs.SetInt("ConsecutiveDailyPlay", value);
        }
    }
    #endregion

    #region UnlockedSkinCount
    public static int UnlockedSkinCount
    {
        get
        {
            return PlayerPrefs.GetInt("UnlockedSkinCount", 0);
        }
        set
        {
            PlayerPrefs.SetInt("UnlockedSkinCount", value);
        }
    }
    #endregion

    #region InterstitialAdCount
    public static int InterstitialAdCount
    {
        get
        {
            return PlayerPrefs.GetInt("InterstitialAdCount", 0);
        }
        set
        {
            PlayerPrefs.SetInt("InterstitialAdCount", value);
        }
    }
    #endregion

    #region RewardedAdCount
    public static int RewardedAdCount
    {
        get
        {
            return PlayerPrefs.GetInt("RewardedAdCount", 0);
        }
        set
        {
            PlayerPrefs.SetInt("RewardedAdCount", value);
        }
    }
    #endregion

    #region TotalPlayCount
    public static int TotalPlayCount
    {
        get
        {
            return PlayerPrefs.GetInt("TotalPlayCount", 0);
        }
        set
        {
            PlayerPrefs.SetInt("TotalPlayCount", value);
        }
    }
    #endregion

    #region TotalReviveCount
    public static int TotalReviveCount
    {
        get
        {
            return PlayerPrefs.GetInt("TotalReviveCount", 0);
        }
        set
        {
            PlayerPrefs.SetInt("TotalReviveCount", value);
        }
    }
    #endregion


    #region TotalStartStrongerCount
    public static int TotalStartStrongerCount
    {
        get
        {
            return PlayerPrefs.GetInt("TotalStartStrongerCount", 0);
        }
        set
        {
            PlayerPrefs.SetInt("TotalStartStrongerCount", value);
        }
    }
    #endregion


    #region FirstOpenedDateAsMilliseconds
    /// <summary>
    /// Stored as a string because PlayerPrefs has no long setter; a value such as 3000000000 would
    /// overflow the int range, whose maximum is 2147483647.
    /// </summary>
    public static long FirstOpenedDateAsMilliseconds
    {
        set
        {
            PlayerPrefs.SetString("FirstOpenedDateAsMilliseconds", value.ToString());
        }
        get
        {
            // A missing key parses the default "0" to 0; a stored string that is not a valid long
            // makes long.Parse throw a FormatException.
            return long.Parse(PlayerPrefs.GetString("FirstOpenedDateAsMilliseconds", "0"));
        }
    }
    #endregion


    #region NotificationInitializedFirstTime

    public static bool NotificationInitializedFirstTime
    {
        set
        {
            // The bool is stored as an int, with false written as 0 and true as 1.
            PlayerPrefs.SetInt("NotificationInitializedFirstTime", value == false ? 0 : 1);
        }
        get
        {
            // Any stored nonzero int reads back as true, and a missing key reads as false.
            return PlayerPrefs.GetInt("NotificationInitializedFirstTime", 0) == 0 ? false : true;
        }
    }
    #endregion


}
