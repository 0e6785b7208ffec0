/*
 * Singleton that holds the serialized skin store and keeps skin state in PlayerPrefs: the selected
 * skin index, a skin-menu flag scoped to the app version, and a daily play date with a
 * consecutive-day count. It returns sprites for the selected skin or a weighted random skin. It
 * also tracks which UI screens are enabled, and if the skin screen is open when the app pauses or
 * quits, it sets the skin-menu flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinStoreManager : MonoBehaviour
{
    public enum UIScreens
    {
        None,
        MenuScreen,
        GameScreen,
        CongratsScreen,
        SkinScreen
    }

    private static SkinStoreManager instance;
    public Dictionary<UIScreens, bool> UIScreensEnableCheck;

    public static SkinStoreManager Instance => instance;

    [SerializeField]
    SkinStore skinStore;

    public static string LastDailyPlayDate
    {
        get
        {
            // Reads as "None" until a date has been stored.
            return PlayerPrefs.GetString(nameof(LastDailyPlayDate), "None");
        }
        set
        {
            PlayerPrefs.SetString(nameof(LastDailyPlayDate), value);
        }
    }

    public static int ConsecutiveDailyPlay
    {
        get
        {
            // Defaults to 1 when nothing has been stored yet.
            return PlayerPrefs.GetInt(nameof(ConsecutiveDailyPlay), 1);
        }
        set
        {
            PlayerPrefs.SetInt(nameof(ConsecutiveDailyPlay), value);
        }
    }

    protected static string GetVersion => Application.version;

    public static bool SkinMenuCheck
    {
        // The key includes Application.version, so after a version change the flag reads false
        // again until it is set.
        get => PlayerPrefs.GetInt("SkinMenuCheck_" + GetVersion, 0) == 1;
        set => PlayerPrefs.SetInt("SkinMenuCheck_" + GetVersion, value ? 1 : 0);
    }

    public int SelectedSkinIndex
    {
        get => PlayerPrefs.GetInt("SelectedSkinIndex", 0);
        set => PlayerPrefs.SetInt("SelectedSkinIndex", value);
    }

    public SkinStore SkinStore => skinStore;

    public SkinStoreManager()
    {
        // Every enum key is filled here because the pause and quit handlers index the dictionary
        // directly, and a missing key would throw.
        UIScreensEnableCheck = new Dictionary<UIScreens, bool>()
        {
            { UIScreens.None, false },
            { UIScreens.MenuScreen, false },
            { UIScreens.GameScreen, false },
            { UIScreens.CongratsScreen , false },
            { UIScreens.SkinScreen , false }
        };
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // A later duplicate destroys its whole GameObject, and the first instance stays.
            Destroy(gameObject);
        }
    }

    internal SkinSprites GetSelectedSkin()
    {
        // Falls back to skin 0 and saves 0 when the stored index is past the end or that skin is
        // not Opened. For example, a stored 5 with 4 skins becomes 0. Skin 0 must exist.
        if (skinStore.skins.Count - 1 >= SelectedSkinIndex && skinStore.skins[SelectedSkinIndex].Opened)
        {
            return skinStore.skins[SelectedSkinIndex].SkinSprites;
        }
        else
        {
            SelectedSkinIndex = 0;

            return skinStore.skins[SelectedSkinIndex].SkinSprites;
        }
    }

    public int SkinCount()
    {
        return skinStore.skins.Count;
    }

    public SkinSprites GetRandomSkin()
    {
        int skinIndex = GetRandomSkinIndex();

        if (skinIndex == 0)
        {
            // Skin 0 returns a randomly chosen sprite set instead of its fixed one.
            return skinStore.skins[skinIndex].RandomMultipleSkinSprite();
        }
        else
        {
            return skinStore.skins[skinIndex].SkinSprites;
        }
    }

    /// <summary>
    /// The seed is 0..99. Seeds 0–24 (25%) give 0. Seeds 25–50 (26%) give 1–4, because the max is
    /// exclusive. Seeds 51–99 (49%) give 1 through Count-1.
    /// </summary>
    public int GetRandomSkinIndex()
    {
        int seed = Random.Range(0, 100);

        if (seed <= 50)
        {
            if (seed < 25)
            {
                return 0;
            }

            return Random.Range(1, 5);
        }

        return Random.Range(1, skinStore.skins.Count);
    }

    private void OnApplicationQuit()
    {
        if (UIScreensEnableCheck[UIScreens.SkinScreen])
        {
            SkinMenuCheck = true;
        }
    }

    private void OnApplicationPause(bool paused)
    {
        if (paused && UIScreensEnableCheck[UIScreens.SkinScreen])
        {
            SkinMenuCheck = true;
        }
    }
}
