/*
 * Pools yeti instances and tracks the ones currently on the field. Spawn adds to a pending count,
 * which a coroutine works off at most one yeti per frame at spots outside the camera's view.
 * PutYetitoField activates and initializes each yeti, and ReturnItem or ReturnAll send yetis back
 * to the pool. yetiOnField holds active yetis in spawn order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class YetiManager : Pool<YetiCharacter>
{

    private static YetiManager instance;
    public static YetiManager Instance
    {
        get { return instance; }
    }

    private bool spawning = false;

    private int spawnCount = 0;

    private List<YetiCharacter> yetiOnField;

    private Coroutine spawnRoutine;

    public int yetiCountOnField
    {
        get { return yetiOnField.Count; }
    }
    #region Unity
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        yetiOnField = new List<YetiCharacter>();

        SetInitialPosition(Utilities.v3_one * -2000);

        // Pre-creates CandyBagCount yetis in the pool.
        Warm(Values.Instance.CandyBagCount);
    }

    #endregion Unity

    public override void ReturnItem(YetiCharacter item)
    {
        int j = 0;
        // Finds the yeti in the field list by Index and removes it before deactivating it and
        // parking it at the off-screen initial position.
        while (yetiOnField.Count > j)
        {
            if(yetiOnField[j].Index == item.Index)
            {
                yetiOnField.RemoveAt(j);
                break;
            }
            j++;
        }
        
        item.gameObject.SetActive(false);
        item.position = initialPosition;
        item.rigidbody.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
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

            // Drops pending spawns, so a later Spawn starts a fresh coroutine with only its own
            // count.
            spawnCount = 0;
            spawning = false;
        }

        for (int i = 0; i < yetiOnField.Count; i++)
        {
            // Kill resets without touching the list, so the loop can pool each yeti through
            // base.ReturnItem and clear the list once afterward.
            yetiOnField[i].Kill();
            yetiOnField[i].gameObject.SetActive(false);
            yetiOnField[i].position = initialPosition;
            yetiOnField[i].rigidbody.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            base.ReturnItem(yetiOnField[i]);
        }
        yetiOnField.Clear();
    }

    public void Spawn(int count)
    {
        // Counts accumulate, so calling Spawn while the routine runs just extends it.
        spawnCount += count;

        if (!spawning)
        {
            spawnRoutine = StartCoroutine(SpawnRoutine());
        }
    }

    IEnumerator SpawnRoutine()
    {
        spawning = true;

        while (spawnCount > 0)
        {
            var tries = 0;
            Vector3 spawnPos;
            bool insideView;
            // Tries up to 10 random WinterEventTrees positions from MapGenerator and keeps the
            // first one outside the camera's view.
            do
            {
                tries++;
                spawnPos = MapGenerator.Instance.GetRandomObjectPos("WinterEventTrees", 50);
                insideView = FollowingCamera.Instance.IsInsideOfLOD(spawnPos);
            } while (tries < 10 && insideView);

            // If all 10 tries were in view, or the pool gave nothing, spawnCount is unchanged and
            // the routine retries next frame.
            if (!insideView)
            {
                var yeti = GetItem();
                if (yeti != null)
                {
                    spawnCount--;

                    PutYetitoField(yeti, spawnPos);
                }
            }

            yield return null;
        }
        spawning = false;
    }

    void PutYetitoField(YetiCharacter yeti, Vector3 pos)
    {
        yeti.gameObject.SetActive(true);
        yeti.YetiInit(pos);
        // Set before Add, so it equals the yeti's position in yetiOnField when it is added.
        yeti.IndexInField = yetiOnField.Count;
        yetiOnField.Add(yeti);
    }

    /// <summary>
    /// No bounds check: index must be below yetiCountOnField.
    /// </summary>
    public Character GetYetiFromField(int index = 0)
    {
        return yetiOnField[index];
    }

    void UpdateFieldIndexes()
    {
        for (int i = 0; i < yetiOnField.Count; i++)
        {
            yetiOnField[i].IndexInField = i;
        }
    }
}
