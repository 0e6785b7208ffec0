/*
 * Asset that maps each PowerUpType to its sprite. GetVisual scans powerUpBubbles in order and
 * returns the first match, or logs the type and returns null when it has no entry.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PowerUpBubbleDataStore", menuName = "GameComponents/PowerUpBubbleDataStore", order = 1)]
public class PowerUpBubbleDataStore : ScriptableObject
{
    public PowerUpBubbleData[] powerUpBubbles;

    public Sprite GetVisual(PowerUpType powerUpType)
    {
        for (int i = 0; i < powerUpBubbles.Length; i++)
        {
            if (powerUpBubbles[i].powerUpType == powerUpType)
            {
                return powerUpBubbles[i].visual;
            }
        }
        Debug.LogFormat("icon couldn't find : {0}", powerUpType);
        return null;
    }
}
