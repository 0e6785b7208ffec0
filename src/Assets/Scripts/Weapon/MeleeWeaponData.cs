/*
 * Stats and sprites of one melee weapon. The copy constructor copies each field one by one, so
 * every holder can change its own copy without touching the entry it came from.
 */
using System;
using UnityEngine;

// One entry of GameManager.MeleeWeapons; holders and ground weapons get copies (GameManager.GetMeleeWeapon).
[Serializable]
public class MeleeWeaponData
{
    public MeleeWeaponType type;
    public Sprite uiSprite;
    public Sprite gameSprite;
    public Vector2 gameSize;
    public int damage;
    public float coolDown;
    public float mass;
    public float aimRange;

    public MeleeWeaponData()
    {
    }

    /// <summary>
    /// The two Sprite fields stay shared references to the same assets.
    /// </summary>
    public MeleeWeaponData(MeleeWeaponData data)
    {
        type = data.type;
        uiSprite = data.uiSprite;
        gameSprite = data.gameSprite;
        gameSize = data.gameSize;
        damage = data.damage;
        coolDown = data.coolDown;
        mass = data.mass;
        aimRange = data.aimRange;
    }
}
