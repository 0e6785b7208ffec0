using System;
using UnityEngine;

// One entry of GameManager.RangeWeapons; weapons, ground weapons and the inventory get copies (GameManager.GetRangeWeapon).
// The copy carries the ammo and cool-down state with it, so a dropped weapon keeps what is left in it.
[Serializable]
public class RangeWeaponData
{
    public string name;
    public RangeWeaponType type;
    public Sprite uiSprite;
    public Sprite gameSprite;
    public Vector2 gameSize;

    public int ammo;
    public int collectAmount;

    public int damage;
    public float range;
    public float minDamageRange;
    public int minDamagePergentage;

    public float coolDown;
    public float speed;
    public float mass;
    public float aimRange;
    public float speedMultiplierOnFire = 1f;

    [HideInInspector] public float coolDownFinish;
    [HideInInspector] public float remainingCoolDown;

    public RangeWeaponData()
    {
    }

    public RangeWeaponData(RangeWeaponData data)
    {
        name = data.name;
        type = data.type;
        uiSprite = data.uiSprite;
        gameSprite = data.gameSprite;
        gameSize = data.gameSize;
        ammo = data.ammo;
        collectAmount = data.collectAmount;
        damage = data.damage;
        range = data.range;
        minDamageRange = data.minDamageRange;
        minDamagePergentage = data.minDamagePergentage;
        coolDown = data.coolDown;
        speed = data.speed;
        mass = data.mass;
        aimRange = data.aimRange;
        speedMultiplierOnFire = data.speedMultiplierOnFire;
        coolDownFinish = data.coolDownFinish;
        remainingCoolDown = data.remainingCoolDown;
    }
}
