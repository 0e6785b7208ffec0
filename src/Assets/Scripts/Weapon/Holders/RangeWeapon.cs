/*
 * Base for ranged weapons. It holds the weapon data, the holder that fires it and the current
 * projectile speed. The cooldown end time lives in the data, so it travels with the weapon between
 * pickups. Drop saves the cooldown still left, and Equip resumes it with time spent dropped
 * counted at half rate.
 */
using UnityEngine;

public abstract class RangeWeapon : MonoBehaviour
{
    protected RangeWeaponType weaponType;
    protected RangeWeaponData data;
    protected RangeWeaponHolder weaponHolder;
    protected float speed;

    public RangeWeaponType WeaponType
    {
        get { return weaponType; }
    }

    public RangeWeaponData Data
    {
        get { return data; }
    }
    
    public float Speed
    {
        get { return speed; }
        set { speed = value; }
    }

    public float CoolDownFinish
    {
        // With no data this returns 0, which any Time.time comparison reads as ready.
        get { return data == null ? 0 : data.coolDownFinish; }
    }

    public void SetWeaponHolder(RangeWeaponHolder weaponHolder)
    {
        this.weaponHolder = weaponHolder;
    }

    public void SetWeaponData(RangeWeaponData data)
    {
        this.data = data;
    }

    public void CollectAmmo()
    {
        data.ammo += data.collectAmount;
    }

    public virtual void Equip()
    {
        // coolDownFinish - remainingCoolDown is the moment Drop ran. For example, dropped at t=10
        // with 4 s left (finish 14): equipped at t=14 gives 4 - 4/2 = 2, so finish becomes 16;
        // equipped at t=20 gives 4 - 10/2 = -1, so the weapon is ready at once.
        float remaining = data.remainingCoolDown - ((Time.time - (data.coolDownFinish - data.remainingCoolDown))/2);
        if (remaining > 0)
        {
            data.coolDownFinish = Time.time + remaining;
        }
        else
        {
            data.coolDownFinish = 0;
        }
    }

    public virtual void Drop()
    {
        float remaining = CoolDownFinish - Time.time;
        // Clamped at 0 so an expired cooldown is stored as none left.
        data.remainingCoolDown = remaining > 0 ?
            remaining : 0;
    }
    

    public abstract void Attack();
    public abstract void FinishAttack();
}
