/*
 * Trigger area that doubles a character's speed while the character is inside it. The Character is
 * looked up on the parent of the collider that entered.
 */
using UnityEngine;

public class SlideScript : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.layer == GameLayers.Character.Value)
        {
            // The Character-layer collider is a child, so the component is read from its parent.
            Character character = coll.transform.parent.GetComponent<Character>();
            character.SpeedMultiplier = 2f;
        }
    }
    
    void OnTriggerExit2D(Collider2D coll)
    {
        if (coll.gameObject.layer == GameLayers.Character.Value)
        {
            Character character = coll.transform.parent.GetComponent<Character>();
            // Sets 1 outright rather than undoing the doubling, so leaving any slide area restores
            // normal speed.
            character.SpeedMultiplier = 1f;
        }
    }
}
