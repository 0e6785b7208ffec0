/*
 * Sets up a melee weapon lying on the ground. It shows the data's sprite and shifts the pickup
 * circle along x by weapon type.
 */
using UnityEngine;

public class IdleMeleeWeapon : IdleWeapon
{
    MeleeWeaponData data;

    public MeleeWeaponData Data
    {
        get { return data; }
        set { data = value; }
    }

    public void SetData(MeleeWeaponData data)
    {
        this.data = data;
        // Depends on the base Awake having already cached the renderer and collider.
        renderer.sprite = data.gameSprite;
        switch (data.type)
        {
            // Each offset moves the circle along the blade: Knife 1, Sword 2.5, Katana 3.2, Axe
            // and Sickle 1.8, and any other type sits on the pivot at 0.
            case MeleeWeaponType.Knife:
                collider.offset = new Vector2(1f,0);
                break;
            case MeleeWeaponType.Sword:
                collider.offset = new Vector2(2.5f,0);
                break;
            case MeleeWeaponType.Katana:
                collider.offset = new Vector2(3.2f,0);
                break;
            case MeleeWeaponType.Axe:
            case MeleeWeaponType.Sickle:
                collider.offset = new Vector2(1.8f,0);
                break;
            default:
                collider.offset = new Vector2(0f,0);
                break;
        }
    }
    
    
}
