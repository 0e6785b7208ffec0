/*
 * Base for objects that carry a weapon. It holds the sprite renderer that shows the weapon, the
 * owning Character and an aim Direction that other code sets. Equip and Attack do nothing here
 * until a subclass overrides them.
 */
using UnityEngine;

public class WeaponHolder : MonoBehaviour
{
    public SpriteRenderer weaponSprite;
    public Character owner;
    Vector2 direction;

    public Vector2 Direction
    {
        get { return direction; }
        set { direction = value; }
    }

    protected void SetWeaponVisual(Sprite sprite)
    {
        weaponSprite.sprite = sprite;
    }
    public virtual void Equip()
    {
        
    }
    public virtual void Attack()
    {
        
    }
    
}
