/*
 * Pool of power-up collectibles that also tracks which ones are placed. GetItem moves an item from
 * the queue into powerUpCollectiblesOnMap. ReturnItem parks the item at the initial position and
 * moves it back, so ResetPool can return everything placed. SpreadOnMap scatters boxes at random
 * free points until five items are left in the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PowerUpPool : Pool<PowerUpCollectible>
{
    private static PowerUpPool instance;
    public static PowerUpPool Instance => instance;

    private List<PowerUpCollectible> powerUpCollectiblesOnMap;

    #region MonoBehaviour Methods
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
        powerUpCollectiblesOnMap = new List<PowerUpCollectible>();
        // Returned items are parked at (2000, 2000) in 2D, far off the map.
        SetInitialPosition(Vector3.one * 2000);
        Warm(Values.Instance.PowerupBoxCount);
    }
    #endregion

    /// <summary>
    /// Returns null when the queue is empty; this override creates no new items.
    /// </summary>
    public override PowerUpCollectible GetItem()
    {
        if (items.Count > 0)
        {
            tempItem = items.Dequeue();
            powerUpCollectiblesOnMap.Add(tempItem);
            return tempItem;
        }
        return null;
    }

    public override void ReturnItem(PowerUpCollectible item)
    {
        item.Rigidbody.position = initialPosition;
        powerUpCollectiblesOnMap.Remove(item);
        items.Enqueue(item);
    }

    public void SpreadOnMap()
    {
        // The mask joins the Box, Weapon and Wall layers, so a spot counts as free only if nothing
        // on those layers lies within 4 units.
        StartCoroutine(LocateObjectsRoutine(4f, (1 << GameLayers.Box.Value) | (1 << GameLayers.Weapon.Value) | (1 << GameLayers.Wall.Value)));
    }

    IEnumerator LocateObjectsRoutine(float radius, int mask)
    {
        Vector2 position;
        int counter;
        Collider2D col;
        // Successful placements don't yield, so many boxes can appear in one frame. A blocked spot
        // waits a frame before a new random point is drawn. Because the loop stops at five,
        // GetItem below never meets an empty queue.
        while (items.Count > 5)
        {
            position = GameManager.Instance.GetRandomPosition(8f);
            counter = 0;

            do
            {
                counter++;
                col = Physics2D.OverlapCircle(position, radius, mask, 0f);
            } while (counter < 10 && col != null);

            if (col == null)
            {
                tempItem = GetItem();
                tempItem.Initialize(position, PowerUpCollectibleType.Box, (PowerUpType)Random.Range(0, GameManager.Instance.PowerUpCount));
                tempItem.transform.rotation = Quaternion.Euler(0f, 0f, Random.Range(0, 360));
            }
            else
            {
                yield return null;
            }
        }
    }

    public void ResetPool()
    {
        // ReturnItem removes the item from the list, so index 0 always holds the next one and the
        // loop ends when the list is empty.
        while (powerUpCollectiblesOnMap.Count > 0)
        {
            ReturnItem(powerUpCollectiblesOnMap[0]);
        }
    }
}
