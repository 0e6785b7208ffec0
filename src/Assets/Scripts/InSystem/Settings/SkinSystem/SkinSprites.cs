/*
 * One skin's art: body and hands sprites, with a tint that defaults to white.
 */
using System;
using UnityEngine;

[Serializable]
public class SkinSprites
{
    public string skinName;
    public int index;
    public Sprite skin;
    public Sprite hands;
    public Color SkinHue = Color.white;
}
