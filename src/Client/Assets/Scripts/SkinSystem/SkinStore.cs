using System.Collections.Generic;
using UnityEngine;

// The skins in skin index order: SkinItem.skinIndex and SkinStoreManager.SelectedSkinIndex index this list.
[CreateAssetMenu(fileName = "SkinStore", menuName = "SkinSystem/Skin Store")]
public class SkinStore : ScriptableObject
{
    public List<SkinSettings> skins = new List<SkinSettings>();
}
