/*
 * Shows one skin from the store manager's skin list on an image, using the same hands sprite for
 * both hands; skinIndex must be a valid index into skins.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinshotCanvas : MonoBehaviour
{
    public Image skinImage;
    public Image skinHandLeft;
    public Image skinHandRigth;

    public void SetSkin(int skinIndex)
    {
        var currentSkin = SkinStoreManager.Instance.SkinStore.skins[skinIndex].SkinSprites;

        skinImage.sprite = currentSkin.skin;
        skinHandRigth.sprite = currentSkin.hands;
        skinHandLeft.sprite = currentSkin.hands;
    }

}
