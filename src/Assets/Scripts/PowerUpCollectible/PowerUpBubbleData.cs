using System;
using UnityEngine;

[Serializable]
public class PowerUpBubbleData
{
    public PowerUpType powerUpType;
    public Sprite visual;
}
