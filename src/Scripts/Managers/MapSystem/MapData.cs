/*
 * Map asset holding the map type, the background sprite and the groups of placeable objects.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "MapData", menuName = "MapSystem/MapData")]
public class MapData : ScriptableObject
{
	[SerializeField]
	MapType mapType;
	public MapType MapType
	{
		get
		{
			return mapType;
		}
	}

	[SerializeField]
	Sprite mapBackground;
	public Sprite MapBackground
	{
		get
		{
			return mapBackground;
		}
	}

	[SerializeField]
	public List<MapPrefabs> 	MapObjects = new List<MapPrefabs>();
}

[System.Serializable]
public class MapPrefabs
{
	public string				ObjectName;
	public bool 				DisableAutoLocate;
	public float 				Radius;

	public bool Weapon;
	public bool Tree;
	public bool Box;
	public bool Wall;
		
	public PrefabData[] 		PrefabData;
	/// <summary>
	/// A bit mask with one bit per flagged layer, built from GameLayers values. With only Tree and
	/// Wall set it is (1 &lt;&lt; Tree.Value) | (1 &lt;&lt; Wall.Value); with none set it is 0.
	/// </summary>
	public int 					Mask { get { return (Weapon ? 1 << GameLayers.Weapon.Value : 0) | (Tree ? 1 << GameLayers.Tree.Value : 0) | (Box ? 1 << GameLayers.Box.Value : 0) | (Wall ? 1 << GameLayers.Wall.Value : 0); } }
}
