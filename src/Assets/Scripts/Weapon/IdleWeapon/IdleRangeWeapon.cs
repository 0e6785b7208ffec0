/*
 * Sets up a ranged weapon lying on the ground. It shows the data's sprite and shifts the pickup
 * circle along x by type.
 */
using UnityEngine;

public class IdleRangeWeapon : IdleWeapon
{
    RangeWeaponData data;

    public RangeWeaponData Data
    {
        get { return data; }
        set { data = value; }
    }

    public void SetData(RangeWeaponData data)
    {
        this.data = data;
        renderer.sprite = data.gameSprite;
        switch (data.type)
        {
            // Triple uses 1.4; all other types, listed or not, end up at 2.4.
            case RangeWeaponType.Triple:
                collider.offset = new Vector2(1.4f,0);
                break;
            case RangeWeaponType.Flame:
            case RangeWeaponType.ShotGun:
            case RangeWeaponType.Laser:
                collider.offset = new Vector2(2.4f,0);
                break;
            default:
                collider.offset = new Vector2(2.4f,0);
                break;
        }
    }
}
