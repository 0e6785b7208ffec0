/*
 * A singleton pool of bunnies, warmed in Awake with the configured count and parked far off-map.
 * Spawn adds to a pending count and runs a single coroutine that places at most one bunny per
 * frame at a random spot outside the camera's LOD test. bunnyOnField holds the active bunnies, and
 * each bunny's IndexInField is its slot at placement. ReturnItem removes one bunny by Index and
 * parks it. ReturnAll stops spawning, kills and parks every bunny, then clears the list.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class BunnyManager : Pool<Bunny>
{
    private static BunnyManager instance;
    public static BunnyManager Instance
    {
        get
        {
            return instance;
        }
    }

    private bool spawning;
    private int spawnCount;
    private List<Bunny> bunnyOnField;
    private Coroutine spawnRoutine;

    public int chickenCountOnField { get { return bunnyOnField.Count; } }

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
        bunnyOnField = new List<Bunny>();

        // Pooled bunnies rest at (-2000, -2000, -2000) while inactive.
        SetInitialPosition(Utilities.v3_one * -2000f);
        Warm(Values.Instance.BunnyCount);
    }

    public override void ReturnItem(Bunny item)
    {
        // Removes the first bunny whose Index matches; a bunny not on the field is still parked
        // and pooled.
        for (int i = 0, len = bunnyOnField.Count; i < len; i++)
        {
            if (bunnyOnField[i].Index == item.Index)
            {
                bunnyOnField.RemoveAt(i);
                break;
            }
        }
        item.gameObject.SetActive(false);
        item.position = initialPosition;
        item.rigidbody.transform.localScale = new Vector3(1, 1, 1);
        item.IndexInField = 0;
        base.ReturnItem(item);
    }

    public void ReturnAll()
    {
        if (spawning)
        {
            if (spawnRoutine != null)
            {
                StopCoroutine(spawnRoutine);
                spawnRoutine = null;
            }
            spawnCount = 0;
            spawning = false;
        }        
        // Kill is used instead of ReturnItem because Die calls ReturnItem, which would remove
        // entries from bunnyOnField during this loop.
        for (int i = 0; i < bunnyOnField.Count; i++)
        {
            bunnyOnField[i].Kill();
            bunnyOnField[i].gameObject.SetActive(false);
            bunnyOnField[i].position = initialPosition;
            bunnyOnField[i].rigidbody.transform.localScale = new Vector3(1, 1, 1);
            base.ReturnItem(bunnyOnField[i]);
        }
        bunnyOnField.Clear();
    }

    public void Spawn(int count)
    {
        // Requests add up, and only one coroutine runs while spawning is true.
        spawnCount += count;
        if (!spawning)
        {
            spawnRoutine = StartCoroutine(SpawnRoutine());
        }
    }

    IEnumerator SpawnRoutine()
    {
        spawning = true;
        Vector3 target;
        int tries;
        bool isInsideOfLOD;
        while (spawnCount > 0)
        {
            tries = 0;
            // Up to 10 random positions per frame, within 2.5 times the view vector's length. If
            // all fall inside the LOD area, nothing spawns this frame and the loop retries next
            // frame.
            do
            {
                tries++;
                target = GameManager.Instance.GetRandomPosition(UI.Instance.viewVector.magnitude * 5f / 2f);
                isInsideOfLOD = FollowingCamera.Instance.IsInsideOfLOD(target);
            } while (tries < 10 && isInsideOfLOD);

            if (!isInsideOfLOD)
            {
                var bunny = GetItem();
                // When the pool is empty the pending count is kept and the routine retries each
                // frame.
                if (bunny != null)
                {
                    spawnCount--;
                    PutBunnytoField(bunny, target);
                }
            }
            yield return null;
        }
        spawning = false;
    }

    private void PutBunnytoField(Bunny bunny, Vector3 pos)
    {
        bunny.gameObject.SetActive(true);
        bunny.BunnyInit(pos);
        // The field index is the bunny's slot in the list at the moment it is added.
        bunny.IndexInField = bunnyOnField.Count;
        bunnyOnField.Add(bunny);
    }

    public Character GetBunnyFromField()
    {
        // Returns the oldest active bunny; the list indexer throws when no bunny is on the field.
        return bunnyOnField[0];
    }

    private void UpdateFieldIndexes()
    {
        for(int i = 0; i < bunnyOnField.Count; i++)
        {
            bunnyOnField[i].IndexInField = i;
        }
    }
}
