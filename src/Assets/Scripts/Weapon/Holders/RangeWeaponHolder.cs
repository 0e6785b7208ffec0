/*
 * Holds one pooled ranged weapon for its owner. SetWeapon returns any current weapon to its pool,
 * then takes a new one from the pool that matches the data's type and gives it this holder, the
 * data and a scaled speed. Equip then restores the cooldown, sprite and collider. Attack and
 * FinishAttack bracket firing and set OnAction, and the weapon reads this holder's position,
 * Direction and rotation to aim.
 */
using UnityEngine;

public class RangeWeaponHolder : WeaponHolder
{
    RangeWeapon weapon;
    public Transform pointer;
    float speed;
    /// <summary>
    /// A float field starts at 0, so weapon speed is 0 until this multiplier is assigned.
    /// </summary>
    float speedMultiplier;
    [SerializeField] BoxCollider2D weaponCollider;
    bool onAction;
    
    public RangeWeapon Weapon
    {
        get { return weapon; }
    }
        
    public float SpeedMultiplier
    {
        get { return speedMultiplier; }
        set
        {
            speedMultiplier = value;
            if (weapon != null)
            {
                // Recomputes the held weapon's speed so a change takes effect at once, e.g. base
                // speed 20 with multiplier 1.5 gives 30.
                weapon.Speed = weapon.Data.speed * speedMultiplier;
            }
        }
    }

    public Vector2 position
    {
        // The sprite's position, not this transform's, is the point that projectiles are offset
        // from.
        get { return weaponSprite.transform.position; }
    }

    public bool OnAction
    {
        get { return onAction; }
    }

    public void SetWeapon(RangeWeaponData data)
    {
        // Returns the current weapon to its pool and saves its cooldown before a new one is taken.
        DropWeapon();
        if (data.type == RangeWeaponType.Laser)
        {
            weapon = LaserPool.Instance.GetItem();
        }
        else if (data.type == RangeWeaponType.Flame)
        {
            weapon = FlamePool.Instance.GetItem();
        }
        else if (data.type == RangeWeaponType.MiniGun)
        {
            weapon = MiniGunPool.Instance.GetItem();
        }
        else if (data.type == RangeWeaponType.ShotGun)
        {
            weapon = ShotGunPool.Instance.GetItem();
        }
        else if (data.type == RangeWeaponType.Triple)
        {
            weapon = TriplePool.Instance.GetItem();
        }
        // The holder and data must be set before the weapon's Attack or Equip runs, since both
        // read them.
        weapon.SetWeaponHolder(this);
        weapon.SetWeaponData(data);
        weapon.Speed = data.speed * SpeedMultiplier;
    }
    
    public void CollectAmmo()
    {
        weapon.CollectAmmo();
    }

    public override void Equip()
    {
        base.Equip();
        // Runs the weapon's cooldown resume before the visuals change.
        weapon.Equip();
        SetWeaponVisual(weapon.Data.gameSprite);
        speed = weapon.Data.speed * SpeedMultiplier;
        weaponCollider.size = weapon.Data.gameSize;
        Vector2 offset = weaponCollider.offset;
        // Same placement rule as the melee holder: width 3 gives offset x = 3 * 0.51 + 0.37 = 1.9.
        offset.x = weaponCollider.size.x * 0.51f+ 0.37f;
        weaponCollider.offset = offset;
    }

    public void DropWeapon()
    {
        if (weapon != null)
        {
            weapon.Drop();
            weapon = null;
        }
    }
    
    public override void Attack()
    { 
        // OnAction stays true until FinishAttack, which covers weapons that keep firing across
        // frames.
        onAction = true;
        weapon.Attack();
    }

    public void FinishAttack()
    {
        onAction = false;
        weapon.FinishAttack();
    }
}
