/*
 * Holds one skin's settings as an asset and keeps its per-player state in PlayerPrefs, keyed by
 * the skin's name. Opened status is stored under openedTag. For CHANGING skins, the SkinSprites
 * setter saves the chosen variant as a "skinName_index" key, and the getter matches that key back
 * against multipleSkinSprites.
 */
using UnityEngine;
using System;
using System.Linq;

[CreateAssetMenu(fileName = "NewSkin", menuName = "SkinSystem/Skin")]
public class SkinSettings : ScriptableObject
{
    public string name;
    public string description;
    public SkinType skinType;
    public SkinCondition skinCondition;
    public SkinPlatform skinPlatform;
    public int limit;
    public double watchAgainHourLimit;
    public SkinSprites skinSprites;
    public SkinSprites[] multipleSkinSprites;
    public bool onlyForMobile;

    public SkinSprites RandomMultipleSkinSprite()
    {
        // The integer overload of Range excludes its upper bound, so with 3 entries this returns
        // index 0, 1 or 2.
        return multipleSkinSprites[UnityEngine.Random.Range(0, multipleSkinSprites.Length)];
    }

    string tag;
    public string openedTag
    {
        get
        {
            if (string.IsNullOrEmpty(tag))
            {
                // The tag is built on the first read and then cached, so a name changed later
                // still uses the earlier key.
                tag = string.Format("Skin_{0}", name);
            }
            return tag;
        }
    }

    public void SetOpenStatus(bool val)
    {
        PlayerPrefs.SetInt(openedTag, val ? 1 : 0);
    }

    public bool Opened
    {
        get
        {
            // Any stored value other than 1 reads as not opened.
            return PlayerPrefs.GetInt(openedTag, 0) == 1 ? true : false;
        }
    }

    public string selectedMultipleIndex
    {
        set
        {
            PlayerPrefs.SetString("SelectedMultipleIndex_" + name, value);
        }

        get
        {
            // With no saved value, the first variant is the default; skinName "Cat" with index 2
            // gives "Cat_2".
            return PlayerPrefs.GetString("SelectedMultipleIndex_" + name, string.Format("{0}_{1}", multipleSkinSprites[0].skinName, multipleSkinSprites[0].index));
        }
    }

    public SkinSprites SkinSprites
    {
        set
        {
            if (skinType == SkinType.CHANGING)
            {
                selectedMultipleIndex = string.Format("{0}_{1}", value.skinName, value.index);
            }

            skinSprites = value;
        }

        get
        {
            if (skinType == SkinType.CHANGING)
            {
                string selectedIndex = selectedMultipleIndex;
                // Single throws if no variant, or more than one variant, produces the saved key.
                return multipleSkinSprites.Single(ss => string.Format("{0}_{1}", ss.skinName, ss.index) == selectedIndex);
            }
            return skinSprites;
        }
    }
}
