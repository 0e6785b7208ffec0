/*
 * Tells the owning character which collectible it is standing on by turning trigger enter and exit
 * events into SetCollectable and RemoveCollectable calls. The collider's layer is checked first,
 * box or weapon, and then its tag picks the CollectibleType. Enter also passes the collectible's
 * transform, while exit passes only the type. Unlisted tags and colliders on other layers are
 * ignored.
 */
using UnityEngine;

public class CollectibleDetector : MonoBehaviour
{
    [SerializeField]
    private Character owner;

    public Character Owner { get => owner; }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        // Box-layer tags map one to one to types, with the Egg tag becoming EasterEgg.
        if(coll.gameObject.layer == GameLayers.Box.Value)
        {
            if (coll.CompareTag("AmmoBox"))
                owner.SetCollectable(CollectibleType.AmmoBox, coll.transform);
            else if (coll.CompareTag("HealthBox"))
                owner.SetCollectable(CollectibleType.HealthBox, coll.transform);
            else if (coll.CompareTag("PowerUpBox"))
                owner.SetCollectable(CollectibleType.PowerUpBox, coll.transform);
            else if (coll.CompareTag("Egg"))
                owner.SetCollectable(CollectibleType.EasterEgg, coll.transform);
            else if (coll.CompareTag("GoldenEgg"))
                owner.SetCollectable(CollectibleType.GoldenEgg, coll.transform);
            else if (coll.CompareTag("HalloweenCandy"))
                owner.SetCollectable(CollectibleType.HalloweenCandy, coll.transform);
        }
        else if(coll.gameObject.layer == GameLayers.Weapon.Value)
        {
            // On the weapon layer only idle range weapons count as collectibles.
            if (coll.CompareTag("IdleRangeWeapon"))
                owner.SetCollectable(CollectibleType.IdleRangeWeapon, coll.transform);
        }
    }

    private void OnTriggerExit2D(Collider2D coll)
    {
        if (coll.gameObject.layer == GameLayers.Box.Value)
        {
            // Exit mirrors enter tag for tag, so each type reported on entry is removed when its
            // trigger is left.
            if (coll.CompareTag("AmmoBox"))
                owner.RemoveCollectable(CollectibleType.AmmoBox);
            else if (coll.CompareTag("HealthBox"))
                owner.RemoveCollectable(CollectibleType.HealthBox);
            else if (coll.CompareTag("PowerUpBox"))
                owner.RemoveCollectable(CollectibleType.PowerUpBox);
            else if (coll.CompareTag("Egg"))
                owner.RemoveCollectable(CollectibleType.EasterEgg);
            else if (coll.CompareTag("GoldenEgg"))
                owner.RemoveCollectable(CollectibleType.GoldenEgg);
            else if (coll.CompareTag("HalloweenCandy"))
                owner.RemoveCollectable(CollectibleType.HalloweenCandy);
        }
        else if (coll.gameObject.layer == GameLayers.Weapon.Value)
        {
            if (coll.CompareTag("IdleRangeWeapon"))
                owner.RemoveCollectable(CollectibleType.IdleRangeWeapon);
        }
    }
}
