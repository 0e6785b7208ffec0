/*
 * Serializable entry holding a Transform, an object count and a Sprite array.
 */
using System;
using UnityEngine;

[Serializable]
public class PrefabData
{
	public Transform 			MapObject;
	public int 					ObjectCount;
	public Sprite[] 			MultipleVisuals;
}
