/*
 * Shows the held weapon sprite and an optional secondary slot. Setting SecondaryEnable stores the
 * flag and shows or hides the inventory container to match. Instance is whichever object awoke
 * last.
 */
using UnityEngine;
using UnityEngine.UI;

public class WebGlInventory : MonoBehaviour
{
    private static WebGlInventory _instance;

    public static WebGlInventory Instance => _instance;

    public Image HandedWep;
    public GameObject InventoryContainer;
    public Image InventoryWep;
    private bool secondaryEnable;


    private void Awake()
    {
        _instance = this;
    }

    public void SetPrimary(Sprite _image)
    {
        HandedWep.sprite = _image;
    }

    public void SetSecondary(Sprite _image)
    {
        InventoryWep.sprite = _image;
    }

    public bool SecondaryEnable
    {
        get
        {
            return secondaryEnable;
        }
        set
        {
            secondaryEnable = value;
            InventoryContainer.SetActive(secondaryEnable);
        }
    }
}
