/*
 * Empty asset type that can be created from the editor's SkinSystem menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SkinCardholder", menuName = "SkinSystem/Skin Cardholder")]
public class SkinCardHolder : ScriptableObject
{
}
