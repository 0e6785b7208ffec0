/*
 * Singleton pool of zombie characters that also tracks which zombies are currently on the field.
 * Spawn adds to a pending count and starts a coroutine if none is running. The coroutine places at
 * most one zombie per frame, at a random position outside the camera's LOD area, until the count
 * is used up. ReturnItem and ReturnAll take zombies off the field, reset them and give them back
 * to the base pool. ReturnAll also cancels pending spawns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ZombieManager : Pool<ZombieCharacter>
{
    private static ZombieManager instance;
    private bool spawning;
    private int spawnCount;
    private List<ZombieCharacter> zombieOnField;
    private Coroutine spawnRoutine;

    public ZombieManager()
    {
    }

    public static ZombieManager Instance
    {
        get
        {
            return instance;
        }
    }

    public int zombieCountOnField
    {
        get
        {
            return this.zombieOnField.Count;
        }
    }
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
        
        this.zombieOnField = new List<ZombieCharacter>();

        // Unused zombies are parked at -2000 on every axis.
        this.SetInitialPosition(Utilities.v3_one * -2000);

        // Pre-creates as many pooled zombies as Values.ZombieCount specifies.
        this.Warm(Values.Instance.ZombieCount);
    }

    public override void ReturnItem(ZombieCharacter item)
    {

        // Matches by Index rather than by reference and removes only the first match. Remaining
        // zombies keep their old IndexInField values.
        for (int i = 0; i < this.zombieOnField.Count; i++)
        {
            if (this.zombieOnField[i].Index == item.Index)
            {
                this.zombieOnField.RemoveAt(i);
                break;
            }
        }

        item.gameObject.SetActive(false);
        item.position = this.initialPosition;
        // Restores the default 0.6 scale before the zombie is pooled again.
        item.rigidbody.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        item.IndexInField = 0;

        base.ReturnItem(item);
    }

    public void ReturnAll()
    {
        if (this.spawning)
        {
            if (this.spawnRoutine != null)
            {
                StopCoroutine(this.spawnRoutine);
                this.spawnRoutine = null;
            }
            // Pending spawns are dropped along with the coroutine, so a later Spawn starts
            // counting from zero.
            this.spawnCount = 0;
            this.spawning = false;
        }

        for (int i = 0; i < this.zombieOnField.Count; i++)
        {
            this.zombieOnField[i].Kill();
            this.zombieOnField[i].gameObject.SetActive(false);
            this.zombieOnField[i].position = this.initialPosition;
            this.zombieOnField[i].rigidbody.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            base.ReturnItem(zombieOnField[i]);
        }

        this.zombieOnField.Clear();
    }

    public void Spawn(int count)
    {
        this.spawnCount += count;
        if (!this.spawning)
        {
            // Calls made while the routine is running only raise spawnCount, and the running loop
            // picks them up.
            this.spawnRoutine = StartCoroutine(SpawnRoutine());
        }
    }

    IEnumerator SpawnRoutine()
    {
        this.spawning = true;
        int iterator;
        Vector3 randomSpawnPos;
        bool isInsideOfLOD;
        while (this.spawnCount > 0)
        {

            iterator = 0;
            // Up to 10 tries per frame are made to find a point outside the camera LOD. If all 10
            // land inside it, nothing spawns this frame and the loop retries on the next frame.
            do
            {
                iterator += 1;
                randomSpawnPos = GameManager.Instance.GetRandomPosition(4);
                isInsideOfLOD = FollowingCamera.Instance.IsInsideOfLOD(randomSpawnPos);

            } while (iterator < 10 && isInsideOfLOD);
            
            if (!isInsideOfLOD)
            {

                ZombieCharacter zombie = this.GetItem();
                if (zombie != null)
                {
                    // The count drops only when a zombie was actually placed. If the pool is
                    // empty, GetItem returns null and the routine keeps retrying every frame.
                    this.spawnCount -= 1;
                    this.PutZombietoField(zombie, randomSpawnPos);
                }
            }

            yield return null;
        }

        this.spawning = false;
    }

    private void PutZombietoField(ZombieCharacter zombie, Vector3 pos)
    {
        zombie.gameObject.SetActive(true);

        zombie.ZombieInit(pos);
        // IndexInField equals the list position at insertion. Perception uses its parity to choose
        // which frames this zombie rescans.
        zombie.IndexInField = zombieOnField.Count;
        zombieOnField.Add(zombie);
    }

    public Character GetZombieFromField()
    {
        // Requires at least one zombie on the field, because the List indexer throws on an empty
        // list.
        return zombieOnField[0];
    }

    void UpdateFieldIndexes()
    {
        for (int j = 0; j < zombieOnField.Count; j++)
        {
            zombieOnField[j].IndexInField = j;
        }
    }
}
