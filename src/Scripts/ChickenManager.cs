/*
 * Singleton pool of Chicken objects, warmed to Values.Instance.ChickenCount, which tracks the
 * active ones in chickenOnField. Spawn adds to a pending count that one coroutine works off, one
 * chicken per frame at most, placed outside the camera's LOD area. Chickens leave the field
 * through ReturnItem, called from Chicken.Die, or all at once through ReturnAll, which also stops
 * pending spawns.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ChickenManager : Pool<Chicken>
{
    public static ChickenManager Instance => instance;
    static ChickenManager instance;
    bool spawning;
    int spawnCount = 0;
    public int chickenCountOnField { get { return chickenOnField.Count;}}

    List<Chicken> chickenOnField;

    private Coroutine spawnRoutine;

    private void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }
        else
            Destroy(gameObject);

        chickenOnField = new List<Chicken>();
        SetInitialPosition(Utilities.v3_one * -2000);
        Warm(Values.Instance.ChickenCount);
    }

    public override void ReturnItem(Chicken item)
    {
        // The chicken is found by Index and at most one entry is removed; IndexInField is reset to
        // 0 but other entries keep their old values.
        for (int i = 0, count = chickenOnField.Count; i < count; i++)
        {
            if (chickenOnField[i].Index == item.Index)
            {
                chickenOnField.RemoveAt(i);
                break;
            }
        }
        item.gameObject.SetActive(false);
        item.position = initialPosition;
	    item.rigidbody.transform.localScale = new Vector3(1f,1f,1f);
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
        // Kill is used rather than Die, since Die would call ReturnItem and change this list while
        // it is being looped over.
        for (int i = 0; i < chickenOnField.Count; i++)
        {
            chickenOnField[i].Kill();
            chickenOnField[i].gameObject.SetActive(false);
            chickenOnField[i].position = initialPosition;
            chickenOnField[i].rigidbody.transform.localScale = new Vector3(1f,1f,1f);
            base.ReturnItem(chickenOnField[i]);
        }
        chickenOnField.Clear();
    }

    /// <summary>
    /// Requests add up, and the coroutine is started only when none is already running.
    /// </summary>
    public void Spawn(int count)
    {
        spawnCount += count;
        if (spawning == false)
        {
            spawnRoutine = StartCoroutine(SpawnRoutine());
        }
    }

    System.Collections.IEnumerator SpawnRoutine()
    {
        spawning = true;
        while(spawnCount > 0)
        {
            int spawnTry = 0;
            Vector3 randPos;
            bool insideCamera;
            // Up to 10 random positions are tried each frame; if all fall inside the camera LOD
            // area, the frame is skipped and spawnCount stays unchanged.
            do
            {
                spawnTry++;
                randPos = GameManager.Instance.GetRandomPosition();
                insideCamera = FollowingCamera.Instance.IsInsideOfLOD(randPos);
            } while (spawnTry < 10 && insideCamera);
            if (!insideCamera)
            {
                Chicken chicken = GetItem();
                // An empty pool leaves spawnCount unchanged, so the routine keeps retrying each
                // frame until a chicken is returned.
                if (chicken != null)
                {
                    spawnCount--;
                     PutChickentoField(chicken, randPos);
                }
            }
            yield return null;
        }
        spawning = false;
    }

    private void PutChickentoField(Chicken chicken, Vector3 pos)
    {
        chicken.gameObject.SetActive(true);
        chicken.ChickenInit(pos);
        // The field index is the list position before the add, e.g. the third chicken gets 2.
        chicken.IndexInField = chickenOnField.Count;
        chickenOnField.Add(chicken);
    }
    
    public Character GetZombieFromField()
    {
        // Expects at least one chicken on the field, since indexing an empty list throws.
        return chickenOnField[0];
    }

    private void UpdateFieldIndexes()
    {
        // Renumbers each chicken so IndexInField matches its current list position.
        for (int i = 0; i < chickenOnField.Count; i++)
        {
            chickenOnField[i].IndexInField = i;
        }
    }
}
