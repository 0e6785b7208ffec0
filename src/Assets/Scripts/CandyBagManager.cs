/*
 * Singleton pool that warms CandyBags at startup, tracks the ones placed on the field, and spawns
 * requested counts over several frames. Spawned bags are placed at random positions outside the
 * camera's LOD area. Bags leave the field individually through ReturnItem or all together through
 * ReturnAll, which also cancels pending spawns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CandyBagManager : Pool<CandyBag>
{
    private static CandyBagManager instance;
    public static CandyBagManager Instance
    {
        get
        {
            return instance;
        }
    }

    private bool spawning;
    private int spawnCount;
    public int CandyBagCountOnField
    {
        get { return candyBagOnField.Count; }
    }
    List<CandyBag> candyBagOnField;
    Coroutine spawnRoutine;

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

        candyBagOnField = new List<CandyBag>();
        // Pooled bags are parked far off the play area.
        this.SetInitialPosition(Vector3.one * -2000);
        this.Warm(Values.Instance.CandyBagCount);
    }

    /// <summary>
    /// Removes the first field entry with the same Index, resets the bag's visuals and position,
    /// then returns it to the pool.
    /// </summary>
    public override void ReturnItem(CandyBag item)
    {
        for (int i = 0, iMax = candyBagOnField.Count; i < iMax; i++)
        {
            if (candyBagOnField[i].Index == item.Index)
            {
                candyBagOnField.RemoveAt(i);
                break;
            }
        }

        item.gameObject.SetActive(false);
        item.GetComponent<Animator>().Play("Idle", -1, 0);
        item.position = initialPosition;
        item.rigidbody.transform.localScale = new Vector3(1, 1, 1);
        item.IndexInField = 0;

        base.ReturnItem(item);
    }

    /// <summary>
    /// Cancels pending spawns, then kills each bag through Kill so it does not re-enter ReturnItem,
    /// resetting and pooling it here instead.
    /// </summary>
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

        for (int i = 0; i < candyBagOnField.Count; i++)
        {
            candyBagOnField[i].Kill();
            candyBagOnField[i].gameObject.SetActive(false);
            candyBagOnField[i].GetComponent<Animator>().Play("Idle", -1, 0);
            candyBagOnField[i].position = initialPosition;
            candyBagOnField[i].rigidbody.transform.localScale = new Vector3(1, 1, 1);

            base.ReturnItem(candyBagOnField[i]);
        }
        candyBagOnField.Clear();
    }

    /// <summary>
    /// Requests accumulate; a call during spawning only extends the running routine's count.
    /// </summary>
    public void Spawn(int count)
    {
        spawnCount += count;
        if (!spawning)
        {
            spawnRoutine = StartCoroutine(SpawnRoutine());
        }
    }

    private IEnumerator SpawnRoutine()
    {
        spawning = true;

        do
        {
            int counter = 0;
            Vector3 pos;
            bool inFrutumRect;
            // Tries up to 10 random positions. If all fall inside the LOD area, nothing is placed
            // this frame and the routine retries next frame.
            do
            {
                counter++;
                pos = GameManager.Instance.GetRandomPosition(4);
                inFrutumRect = FollowingCamera.Instance.IsInsideOfLOD(pos);
            } while (counter < 10 && inFrutumRect);

            if (!inFrutumRect)
            {
                CandyBag candyBag = GetItem();
                // When the pool is empty the count is not reduced, so the routine keeps retrying
                // each frame.
                if (candyBag != null)
                {
                    spawnCount--;
                    PutCandyBagtoField(candyBag, pos);
                }
            }
            yield return null;
        }
        while (spawnCount > 0);

        spawning = false;
    }

    private void PutCandyBagtoField(CandyBag candyBag, Vector3 pos)
    {
        candyBag.gameObject.SetActive(true);
        candyBag.CandyBagInit(pos);
        // Field index is the list position at insertion time.
        candyBag.IndexInField = candyBagOnField.Count;
        candyBagOnField.Add(candyBag);
    }

    public Character GetCandyBagFromField()
    {
        // Throws if no bag is on the field, since the list indexer is out of range.
        return candyBagOnField[0];
    }

    private void UpdateFieldIndexes()
    {
        for (int i = 0; i < candyBagOnField.Count; i++)
        {
            candyBagOnField[i].IndexInField = i;
        }
    }
}
