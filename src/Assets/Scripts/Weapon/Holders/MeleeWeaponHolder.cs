/*
 * Runs a close-range weapon. SetWeapon stores its data. Equip applies the sprite and sizes the
 * collider. Attack replays the attack animation once the cooldown has passed. GiveDamage damages
 * up to three hitbox owners in a box ahead of the wielder and skips the wielder itself.
 */
using System;
using UnityEngine;

public class MeleeWeaponHolder : WeaponHolder
{
    MeleeWeaponData data;

    public Animator animator;
    [SerializeField] BoxCollider2D weaponCollider;
    /// <summary>
    /// Overlap buffer created once in Awake and reused on every hit check; its length of three caps
    /// how many hitboxes one GiveDamage call can reach.
    /// </summary>
    Collider2D[] enemies;
    /// <summary>
    /// Time.time at which the next attack is allowed; this holder keeps it, not the weapon data.
    /// </summary>
    float coolDownFinish;
    Character tempCharacter;

    public MeleeWeaponData Data
    {
        get { return data; }
    }
    
    public float CoolDownFinish
    {
        get { return coolDownFinish; }
    }
    
    void Awake()
    {
        enemies = new Collider2D[3];
    }

    public void SetWeapon(MeleeWeaponData data)
    {
        this.data = null;
        this.data = data;
        
    }
    
    public override void Equip()
    {
        base.Equip();  
        SetWeaponVisual(data.gameSprite);
        // Normalized time 1 jumps to the end of the attack clip, so equipping shows its final pose
        // instead of playing a swing.
        animator.Play("Attack", -1, 1); 
        weaponCollider.size = data.gameSize;
        Vector2 offset = weaponCollider.offset;
        // Moves the collider forward by its width; for example, width 2 gives offset x = 2 * 0.51
        // + 0.37 = 1.39.
        offset.x = weaponCollider.size.x * 0.51f+0.37f;
        weaponCollider.offset = offset;
    }
    public override void Attack()
    {
        if (coolDownFinish <= Time.time)
        {
            // Normalized time 0 restarts the clip from its first frame, even if a swing is still
            // playing.
            animator.Play("Attack", -1, 0);
            coolDownFinish = Time.time + data.coolDown;
        }
    }

    public void GiveDamage()
    {
        // The box is centred two units along the owner's move direction, measures 4.5 by 3, turns
        // with the owner's rigidbody and tests only the HitBox layer.
        int count = Physics2D.OverlapBoxNonAlloc
        (
            (Vector2)transform.position + (owner.MoveDirection * 2),
            new Vector2(4.5f, 3f),
            owner.rigidbody.rotation, enemies, 1<<GameLayers.HitBox.Value
        );
        
        for (int i = 0; i < count; i++)
        {
            tempCharacter = enemies[i].GetComponent<HitBox>().Owner;
            // Comparing Index stops the wielder from damaging its own hitbox.
            if (tempCharacter.Index != owner.Index)
            {
                tempCharacter.GetHit(data.damage, owner);
            }
        }
    }
}
