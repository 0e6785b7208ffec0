/*
 * Spread gun: one Attack spends the cooldown and one ammo, then fires up to five pooled bullets in
 * a fan from a point 2.9 units ahead of the holder. Each pellet carries a fifth of the weapon's
 * damage.
 */
using UnityEngine;

public class ShotGun : RangeWeapon
{
    Bullet bullet;

    public override void Attack()
    {
        if (data.coolDownFinish <= Time.time && data.ammo > 0)
        {
            Vector3 angle = weaponHolder.transform.rotation.eulerAngles;

            // Cooldown and ammo are spent before any bullet is requested, so a shot counts even if
            // the pool gives out fewer than five bullets.
            data.coolDownFinish = Time.time + data.coolDown; 
            data.ammo--; 

            Vector3 position = weaponHolder.position + weaponHolder.Direction * 2.9f;

            bullet = BulletPool.Instance.GetItem();

            if (bullet != null)
            {
                // First pellet goes straight along the holder's angle a.
                bullet.Fire(weaponHolder.owner, position, Quaternion.Euler(angle),
                    Utilities.DegtoVector2(angle.z) * speed, data.damage/5,data.range,data.minDamageRange,data. minDamagePergentage);
            }
            // The angle steps run a, a-7.5, a-15, then +22.5 to a+7.5 and +7.5 to a+15, a 30
            // degree fan with a 7.5 degree gap between pellets.
            angle.z -= 7.5f;
            bullet = BulletPool.Instance.GetItem();

            if (bullet != null)
            {
                bullet.Fire(weaponHolder.owner, position, Quaternion.Euler(angle),
                    Utilities.DegtoVector2(angle.z) * speed, data.damage/5,data.range,data.minDamageRange,data. minDamagePergentage);
            }
            angle.z -= 7.5f;
            bullet = BulletPool.Instance.GetItem();

            if (bullet != null)
            {
                bullet.Fire(weaponHolder.owner, position, Quaternion.Euler(angle),
                    Utilities.DegtoVector2(angle.z) * speed, data.damage/5,data.range,data.minDamageRange,data. minDamagePergentage);
            }
            // Jumps from a-15 past the centre to a+7.5 to begin the other side of the fan.
            angle.z += 22.5f;
            
            bullet = BulletPool.Instance.GetItem();

            if (bullet != null)
            {
                bullet.Fire(weaponHolder.owner, position, Quaternion.Euler(angle),
                    Utilities.DegtoVector2(angle.z) * speed, data.damage/5,data.range,data.minDamageRange,data. minDamagePergentage);
            }
            angle.z += 7.5f;
            bullet = BulletPool.Instance.GetItem();

            if (bullet != null)
            {
                bullet.Fire(weaponHolder.owner, position, Quaternion.Euler(angle),
                    Utilities.DegtoVector2(angle.z) * speed, data.damage/5,data.range,data.minDamageRange,data. minDamagePergentage);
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
        ShotGunPool.Instance.ReturnItem(this);
    }
}
