/*
 * Rapid-fire gun: each Attack, if the cooldown is over and ammo remains, fires one pooled bullet
 * three units ahead of the holder. The bullet gets a random angular spread, and the weapon returns
 * to its own pool on Drop.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class MiniGun : RangeWeapon
{
    Bullet bullet;

    public override void Attack()
    {
        if (data.coolDownFinish <= Time.time && data.ammo > 0)
        {
            Vector3 angle = weaponHolder.transform.rotation.eulerAngles;

            Vector3 position = weaponHolder.position + weaponHolder.Direction * 3.0f;

            // The int overload of Random.Range excludes the upper bound and returns -10 to 9, so
            // the shot turns by -9 to +10 degrees.
            angle.z -= Random.Range(-10, 10);
            bullet = BulletPool.Instance.GetItem();

            if (bullet != null)
            {
                // Cooldown and ammo are spent only when a bullet was actually handed out.
                data.coolDownFinish = Time.time + data.coolDown; 
                data.ammo--; 
                // Passes the data's range, falloff start distance and minimum damage percent on to
                // the bullet.
                bullet.Fire(weaponHolder.owner, position, Quaternion.Euler(angle),
                    Utilities.DegtoVector2(angle.z) * speed, data.damage,data.range,data.minDamageRange,data. minDamagePergentage);
            }
        }
    }

    public override void FinishAttack()
    {
    }

    public override void Drop()
    {
        base.Drop();
        // base.Drop saves the remaining cooldown before the pool takes the object back.
        MiniGunPool.Instance.ReturnItem(this);
    }
}
