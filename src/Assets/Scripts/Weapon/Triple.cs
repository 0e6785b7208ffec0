/*
 * Three-barrel gun: one Attack spends the cooldown and one ammo, then fires up to three parallel
 * pooled bullets. One goes down the centre and one on each side, all at the holder's rotation,
 * each with a third of the damage.
 */
using UnityEngine;

public class Triple : RangeWeapon
{
    Bullet bullet;
    
    public override void Attack()
    {
        if (data.coolDownFinish <= Time.time && data.ammo > 0)
        {
            data.coolDownFinish = Time.time + data.coolDown; 
            Quaternion rotation = weaponHolder.transform.rotation;
            Vector3 angle = rotation.eulerAngles;
            data.ammo--;  

            // The muzzle point sits three units ahead of the holder sprite along the aim
            // direction.
            Vector2 position = weaponHolder.position + weaponHolder.Direction * 3.0f;
            // Side offset built from the firing angle plus 90 degrees and scaled by 1/1.5; it is
            // added and subtracted to place the outer bullets.
            Vector2 offset = Utilities.DegtoVector2(angle.z+90) / 1.5f;

            bullet = BulletPool.Instance.GetItem();
            if (bullet != null)
            {
                // The centre bullet starts half a Direction behind the muzzle point, so the three
                // form a shallow arrow.
                bullet.Fire(weaponHolder.owner,
                    position - weaponHolder.Direction / 2,rotation,
                    Utilities.DegtoVector2(angle.z) * speed,
                    data.damage/3,data.range,data.minDamageRange,data.minDamagePergentage);
            }
            
            bullet = BulletPool.Instance.GetItem();
            if (bullet != null)
            {
                bullet.Fire(weaponHolder.owner,
                    position + offset,rotation,
                    Utilities.DegtoVector2(angle.z) * speed,
                    data.damage/3,data.range,data.minDamageRange,data.minDamagePergentage);
            }
            
            bullet = BulletPool.Instance.GetItem();
            if (bullet != null)
            {
                bullet.Fire(weaponHolder.owner,
                    position - offset,rotation,
                    Utilities.DegtoVector2(angle.z) * speed,
                    data.damage/3,data.range,data.minDamageRange,data.minDamagePergentage);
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
        TriplePool.Instance.ReturnItem(this);
    }
}
