/*
 * Laser weapon: each Attack, if the cooldown is over and ammo remains, takes a beam from its pool
 * and fires it along the holder's facing. Drop returns the weapon to its own pool.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class Laser : RangeWeapon
{
    LaserBeam beam;

    public override void Attack()
    {
        if (data.coolDownFinish <= Time.time && data.ammo > 0)
        {
            Vector3 angle = weaponHolder.transform.rotation.eulerAngles;

            // The beam starts two units ahead of the holder sprite along the aim direction.
            Vector3 position = weaponHolder.position + weaponHolder.Direction * 2;

            beam = LaserBeamPool.Instance.GetItem();

            if (beam != null)
            {
                // Cooldown and ammo are spent only when the pool handed out a beam.
                data.coolDownFinish = Time.time + data.coolDown; 
                data.ammo--; 
                // The velocity comes from the holder's z rotation times the current speed, and the
                // beam itself handles falloff and range.
                beam.Fire(weaponHolder.owner, position, Quaternion.Euler(angle),
                    Utilities.DegtoVector2(angle.z) * speed, data.damage, data.range,data.minDamagePergentage);
            }
        }
    }

    public override void FinishAttack()
    {
    }

    public override void Drop()
    {
        base.Drop();
        // base.Drop saves the remaining cooldown before the object goes back to the pool.
        LaserPool.Instance.ReturnItem(this);
    }
}
