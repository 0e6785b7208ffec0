/*
 * Spawns pooled map props, supply boxes and idle weapons, then scatters them over free spots each
 * time a map is built. Start instantiates everything at a parking spot far off the map, and that
 * spot also marks an object as unused. CreateMap runs a coroutine that parks every object and
 * refreshes range weapon data. It then places each group in turn, testing a circle around each
 * random candidate point for colliders on a layer mask before moving the object there. The Return
 * methods run when an object leaves play: in SOLO mode it is respawned elsewhere, otherwise it is
 * parked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class MapGenerator : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later copy destroys its own GameObject, so Instance
    /// keeps pointing at the first one.
    /// </summary>
    static MapGenerator instance;
    public static MapGenerator Instance => instance;

    public SpriteRenderer mapGround;
    public List<MapData> MapData = new List<MapData>();
    public Transform RangeWeaponContainer;
    public Transform MeleeWeaponContainer;
    public Transform BoxContainer;

    /// <summary>
    /// Map prop pools, keyed by the map type name followed by the group's ObjectName;
    /// CreateMapRoutine, LocateAnObject and GetRandomObjectPos look groups up with the same key.
    /// </summary>
    Dictionary<string, List<Transform>> MapObjectsList;
    List<Transform> boxList;
    /// <summary>
    /// Holds both melee and range idle weapons; ResetRangeWeaponsData tells them apart by
    /// component.
    /// </summary>
    List<Transform> idleWeaponList;

    public Transform ammoBoxPrefab;
    public Transform healthBoxPrefab;

    public IdleMeleeWeapon idleMeleeWeaponPrefab;
    public IdleRangeWeapon idleRangeWeaponPrefab;

    /// <summary>
    /// Parking spot at (-200, -200). Objects here count as unused, and LocateAnObject relies on
    /// this by testing for this exact position.
    /// </summary>
    private Vector2 initialPosition;


    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        initialPosition = Vector2.one * -200f;

        MapObjectsList = new Dictionary<string, List<Transform>>();
        boxList = new List<Transform>();
        idleWeaponList = new List<Transform>();

        foreach (var mapData in MapData)
        {
            // Only the map named after the current event, plus Classic, gets pools; objects of
            // other maps are never spawned.
            if (mapData.MapType.ToString().Equals(ClownEvents.Instance.CurrentEvent.EventName) || mapData.MapType.ToString().Equals("Classic"))
            {
                foreach (var mObjects in mapData.MapObjects)
                {
                    string name = mapData.MapType.ToString() + mObjects.ObjectName;

                    GameObject obj = new GameObject(name);
                    obj.transform.parent = transform;
                    

                    // Two groups that build the same key share one list, though each still gets
                    // its own container object.
                    if (!MapObjectsList.ContainsKey(name))
                    {
                        MapObjectsList.Add(name, new List<Transform>());
                    }

                    foreach (var mapObj in mObjects.PrefabData)
                    {
                        for (int i = 0; i < mapObj.ObjectCount; i++)
                        {
                            var g = Instantiate(mapObj.MapObject, initialPosition, Quaternion.identity, obj.transform);

                            if(mapObj.MultipleVisuals.Length > 0)
                            {
                                // Integer Random.Range excludes the upper bound, so any index of
                                // the sprite array can be drawn.
                                g.GetComponent<SpriteRenderer>().sprite = mapObj.MultipleVisuals[UnityEngine.Random.Range(0, mapObj.MultipleVisuals.Length)];
                            }

                            MapObjectsList[name].Add(g);
                        }
                    }
                }
            }
        }

        for (int i = 0; i < Values.Instance.HealthBoxCount; i++)
        {
            boxList.Add(Instantiate(healthBoxPrefab, initialPosition, Quaternion.identity, BoxContainer));
        }
        for (int i = 0; i < Values.Instance.AmmoBoxCount; i++)
        {
            boxList.Add(Instantiate(ammoBoxPrefab, initialPosition, Quaternion.identity, BoxContainer));
        }

        {
            int meleeTypeCount = Enum.GetNames(typeof(MeleeWeaponType)).Length;
            {
                for (var i = 0; i < Values.Instance.MeleeWeaponCount; i++)
                {
                    var g = Instantiate(idleMeleeWeaponPrefab, initialPosition, Quaternion.identity, MeleeWeaponContainer);
                    idleWeaponList.Add(g.transform);
                    // The range starts at 1 and excludes its upper bound, so with four melee type
                    // names the index is 1, 2 or 3 and index 0 is never drawn.
                    g.SetData(GameManager.Instance.MeleeWeapons[UnityEngine.Random.Range(1, meleeTypeCount)]);
                }
            }
            {
                for (var i = 0; i < Values.Instance.LaserCount; i++)
                {
                    var g = Instantiate(idleRangeWeaponPrefab, initialPosition, Quaternion.identity, RangeWeaponContainer);
                    idleWeaponList.Add(g.transform);
                    g.SetData(GameManager.Instance.GetRangeWeapon(RangeWeaponType.Laser));
                }
                for (var i = 0; i < Values.Instance.FlameCount; i++)
                {
                    var g = Instantiate(idleRangeWeaponPrefab, initialPosition, Quaternion.identity, RangeWeaponContainer);
                    idleWeaponList.Add(g.transform);
                    g.SetData(GameManager.Instance.GetRangeWeapon(RangeWeaponType.Flame));
                }
                for (var i = 0; i < Values.Instance.MiniGunCount; i++)
                {
                    var g = Instantiate(idleRangeWeaponPrefab, initialPosition, Quaternion.identity, RangeWeaponContainer);
                    idleWeaponList.Add(g.transform);
                    g.SetData(GameManager.Instance.GetRangeWeapon(RangeWeaponType.MiniGun));
                }
                for (var i = 0; i < Values.Instance.ShotGunCount; i++)
                {
                    var g = Instantiate(idleRangeWeaponPrefab, initialPosition, Quaternion.identity, RangeWeaponContainer);
                    idleWeaponList.Add(g.transform);
                    g.SetData(GameManager.Instance.GetRangeWeapon(RangeWeaponType.ShotGun));
                }
                for (var i = 0; i < Values.Instance.TripleCount; i++)
                {
                    var g = Instantiate(idleRangeWeaponPrefab, initialPosition, Quaternion.identity, RangeWeaponContainer);
                    idleWeaponList.Add(g.transform);
                    g.SetData(GameManager.Instance.GetRangeWeapon(RangeWeaponType.Triple));
                }

                // The background is swapped only when an event is being played and some play time
                // has been recorded; it uses the first MapData whose type matches the event,
                // falling back to MapData[0].
                if (GameManager.Instance.isEventPlayActive && ScoreManager.TotalPlayTime > 0f)
                {
                    var currentMap = GetMapType(ClownEvents.Instance.CurrentEvent.EventName);

                    var map = MapData[0];

                    foreach (var m in MapData)
                    {
                        if(m.MapType == currentMap)
                        {
                            map = m;
                            break;
                        }
                    }

                    mapGround.sprite = map.MapBackground;
                }
            }
        }
    }

    public void CreateMap(MapType mapType, Action OnComplete)
    {
        StartCoroutine(CreateMapRoutine(mapType, OnComplete));
    }

    /// <summary>
    /// Must not start before Start has run, since the pools and lists are created there.
    /// </summary>
    IEnumerator CreateMapRoutine(MapType mapType, Action OnComplete)
    {
        foreach (var slot in MapObjectsList.Values)
        {
            ResetPositions(slot);
        }

        ResetPositions(boxList);
        ResetPositions(idleWeaponList);

        ResetRangeWeaponsData();

        // yield return 0 waits one frame, so placement starts the frame after every object was
        // parked.
        yield return 0;

        foreach (var mapData in MapData)
        {
            if (mapData.MapType.ToString().Equals(ClownEvents.Instance.CurrentEvent.EventName) || mapData.MapType.ToString().Equals("Classic"))
            {
                foreach (var mapPrefabs in mapData.MapObjects)
                {
                    // Groups marked DisableAutoLocate stay parked; LocateAnObject can place their
                    // objects one by one.
                    if (mapPrefabs.DisableAutoLocate) continue;
                    string name = mapData.MapType.ToString() + mapPrefabs.ObjectName;
                    // Each group's coroutine finishes before the next one starts, so groups are
                    // placed strictly one after another.
                    yield return StartCoroutine(LocateObjectsRoutine(MapObjectsList[name], 0, MapObjectsList[name].Count, mapPrefabs.Radius, mapPrefabs.Mask));
                }
            }
        }

        // Shift binds tighter than |, so the mask is the Box layer bit combined with the Weapon
        // layer bit.
        yield return StartCoroutine(LocateObjectsRoutine(boxList, 0, boxList.Count, 5f, 1 << GameLayers.Box.Value | 1 << GameLayers.Weapon.Value));
        yield return StartCoroutine(LocateObjectsRoutine(idleWeaponList, 0, idleWeaponList.Count, 6f, 1 << GameLayers.Box.Value | 1 << GameLayers.Weapon.Value));
        // Power-ups are spread only after boxes and weapons are placed, and OnComplete is invoked
        // last.
        PowerUpPool.Instance.ResetPool();
        PowerUpPool.Instance.SpreadOnMap();

        OnComplete?.Invoke();
    }


    /// <summary>
    /// Places list[start] through list[end - 1], with end excluded. Each candidate point comes from
    /// GetRandomPosition(8f), and it counts as free when no collider on mask overlaps a circle of
    /// the given radius. If it is not free, i is decremented and the routine waits a frame, so the
    /// same object tries a new point next frame, with no cap on the number of frames.
    /// </summary>
    IEnumerator LocateObjectsRoutine(List<Transform> list, int start, int end, float radius, int mask)
    {
        for (int i = start; i < end; i++)
        {
            Vector2 targetPos = GameManager.Instance.GetRandomPosition(8f);
            int counter = 0;
            Collider2D hit;

            do
            {
                counter++;
                hit = Physics2D.OverlapCircle(targetPos, radius, mask, 0f);
            }
            while (counter < 20 && hit != null);

            if (hit == null)
            {
                list[i].position = targetPos;
                // Integer Random.Range gives a whole angle from 0 to 359 degrees.
                list[i].rotation = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0, 360));
            }
            else
            {
                i--;
                yield return null;
            }
        }
    }

    /// <summary>
    /// Single-object version: draws one point per frame until a free one is found, then ends.
    /// </summary>
    IEnumerator LocateObjectRoutine(Transform trans, float radius, int mask)
    {
        while (true)
        {
            Vector2 targetPos = GameManager.Instance.GetRandomPosition(8f);
            int counter = 0;
            Collider2D hit;

            do
            {
                counter++;
                hit = Physics2D.OverlapCircle(targetPos, radius, mask, 0f);
            }
            while (counter < 20 && hit != null);

            if (hit == null)
            {
                trans.position = targetPos;
                trans.rotation = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0, 360));
                yield break;
            }

            yield return null;
        }
    }


    /// <summary>
    /// Parking the object also marks it free for LocateAnObject.
    /// </summary>
    public void ReturnObject(Transform obj)
    {
        obj.position = initialPosition;
    }
    public void ReturnMeleeWeapon(IdleMeleeWeapon weapon)
    {
        // In SOLO mode the weapon gets fresh data for its type and is respawned at a free spot; in
        // other modes it is only parked.
        if(GameManager.Instance.Mode == GameMode.SOLO)
        {
            weapon.Data = GameManager.Instance.GetMeleeWeapon(weapon.Data.type);
            StartCoroutine(LocateObjectRoutine(weapon.transform, 6f, 1 << GameLayers.Box.Value | 1 << GameLayers.Weapon.Value));
        }
        else
        {
            weapon.transform.position = initialPosition;
        }
    }
    public void ReturnRangeWeapon(IdleRangeWeapon weapon)
    {
        if (GameManager.Instance.Mode == GameMode.SOLO)
        {
            weapon.Data = GameManager.Instance.GetRangeWeapon(weapon.Data.type);
            StartCoroutine(LocateObjectRoutine(weapon.transform, 6f, 1 << GameLayers.Box.Value | 1 << GameLayers.Weapon.Value));
        }
        else
        {
            weapon.transform.position = initialPosition;
        }
    }
    public void ReturnBox(Transform box)
    {
        if (GameManager.Instance.Mode == GameMode.SOLO)
        {
            StartCoroutine(LocateObjectRoutine(box, 5f, 1 << GameLayers.Box.Value | 1 << GameLayers.Weapon.Value));
        }
        else
        {
            box.position = initialPosition;
        }
    }
    void ResetPositions(List<Transform> list)
    {
        for (int i = 0, count =  list.Count; i < count; i++)
        {
            list[i].position = initialPosition;
        }
    }
    void ResetRangeWeaponsData()
    {
        // The list holds melee weapons too; they have no IdleRangeWeapon component and are
        // skipped.
        for (int i = 0; i < idleWeaponList.Count; i++)
        {
            var idleWeapon = idleWeaponList[i].GetComponent<IdleRangeWeapon>();
            if (idleWeapon == null) continue;
            idleWeapon.SetData(GameManager.Instance.GetRangeWeapon(idleWeapon.Data.type));
        }
    }
    /// <summary>
    /// Moves the first object of the named pool that is still at the parking spot, found by exact
    /// Vector3 equality with z taken as 0. If the key is unknown or every object is in use, nothing
    /// moves.
    /// </summary>
    public void LocateAnObject(string prefabListName, Vector3 pos)
    {
        if (MapObjectsList.ContainsKey(prefabListName))
        {
            var obj = MapObjectsList[prefabListName].Where(g => g.position == (Vector3)initialPosition).FirstOrDefault();
            if (obj != null)
            {
                obj.position = pos;
                obj.rotation = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0, 360));
            }
        }
    }

    /// <summary>
    /// Returns the first MapData type whose name equals eventName, or Classic if none does.
    /// </summary>
    public MapType GetMapType(string eventName)
    {
        foreach (var mData in MapData)
        {
            if (mData.MapType.ToString().Equals(eventName))
            {
                return mData.MapType;
            }
        }

        return MapType.Classic;
    }

    /// <summary>
    /// Returns the localPosition of a random object from the named pool, or Vector2.zero if the key
    /// is unknown. A non-zero radius keeps only objects whose distance from the origin, as computed
    /// by GameMath.DistanceCalculate, is below radius. If none qualify, Random.Range(0, 0) gives 0,
    /// indexing the empty list throws, and the message is logged and zero returned.
    /// </summary>
    public Vector2 GetRandomObjectPos(string prefabListName, int radius = 0)
    {
        Vector2 pos = Vector2.zero;

        if (MapObjectsList.ContainsKey(prefabListName))
        {
            if (radius != 0)
            {
                try
                {
                    List<Transform> tempList = new List<Transform>();

                    tempList = MapObjectsList[prefabListName].Where(x => GameMath.DistanceCalculate(Vector2.zero, x.localPosition) < radius).ToList();

                    pos = tempList[UnityEngine.Random.Range(0, tempList.Count)].localPosition;
                }
                catch (Exception e)
                {
                    Debug.Log(e.Message);
                }
            }
            else
            {
                pos = MapObjectsList[prefabListName][UnityEngine.Random.Range(0, MapObjectsList[prefabListName].Count)].localPosition;
            }
        }

        return pos;
    }
}
