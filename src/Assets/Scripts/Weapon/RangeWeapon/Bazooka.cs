/*
 * A rocket launcher whose own object flies as the rocket. Attack spends ammo and launches it from
 * two units ahead of the holder. WaitForDie lets it fly until it is data.range from the launch
 * point, then Explode fires eight bullets in a ring and allows another shot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bazooka : RangeWeapon
{
    private Bullet bullet;
    private bool sended;

    public SpriteRenderer rocket;
    public Rigidbody2D rigidbody;

    public override void Attack()
    {
        // sended blocks a new shot while a rocket is in flight; Explode and Drop clear it.
        if (data.coolDownFinish <= Time.time && data.ammo > 0 && !sended)
        {
            data.ammo--;
            data.coolDownFinish = Time.time + data.coolDown;
            sended = true;
            rocket.enabled = true;
            transform.position = weaponHolder.position + weaponHolder.Direction * 2f;
            rigidbody.velocity = weaponHolder.Direction * speed;
            StartCoroutine(WaitForDie(weaponHolder.position));
        }
    }

    public override void FinishAttack()
    {
    }

    public override void Drop()
    {
        base.Drop();
        sended = false;
        BazookaPool.Instance.ReturnItem(this);
    }

    IEnumerator WaitForDie(Vector3 position)
    {
        float distance = 0f;
        // Distance is measured from the holder's position at firing, not from the rocket's start
        // two units ahead.
        while ((distance = data.range - Vector3.Distance(position, transform.position)) > 0)
        {
            yield return null;
        }
        distance = 0f;
        Explode();
    }

    public void Explode()
    {
        Vector3 angle = Utilities.v3_zero;
        // Fires eight bullets, at 0, 45 ... 315 degrees. Each gets an eighth of the damage by
        // integer division (100 gives 12). Each also gets a 100 percent minimum, so falloff has no
        // effect.
        for (int i = 0; i < 360; i += 45)
        {
            angle.z = i;
            bullet = BulletPool.Instance.GetItem();
            bullet.Fire(weaponHolder.owner, transform.position, Quaternion.Euler(angle), Utilities.DegtoVector2(angle.z) * 30f, data.damage / 8, data.range, data.minDamageRange, 100);
        }
        rocket.enabled = false;
        sended = false;
    }
}
