/*
 * Fixed-damage projectile for a YetiCharacter. When it touches a hitbox, it deals 500 to that
 * character unless the character is the yeti's PetMaster, and the hit is credited to the
 * PetMaster.
 */
using UnityEngine;

public class SnowBall : MonoBehaviour
{
    private int damage = 500;

    Character hitted;

    public YetiCharacter owner;
    
    
    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.layer == GameLayers.HitBox.Value)
        {
            hitted = coll.GetComponent<HitBox>().Owner;
            // Skips the PetMaster so the yeti's master is never damaged, and the damage is counted
            // as the master's.
            if (hitted !=owner.PetMaster)
            {
                hitted.GetHit(damage, owner.PetMaster);
            }
        }
    }
}
