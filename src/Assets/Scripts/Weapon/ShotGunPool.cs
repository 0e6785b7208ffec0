/*
 * Scene singleton pool of ShotGun weapons. Returned items are deactivated before going back to the
 * queue, and handed-out items are activated.
 */
using UnityEngine;

public class ShotGunPool : Pool<ShotGun>
{
    static ShotGunPool instance;
    ShotGun temp;

    public static ShotGunPool Instance
    {
        get { return instance; }
    }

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

        SetInitialPosition(Vector3.one * 1000);
        Warm(Values.Instance.ShotGunCount);
    }
    
    /// <summary>
    /// Deactivating first keeps a pooled gun from running while it waits in the queue.
    /// </summary>
    public override void ReturnItem(ShotGun item)
    {
        item.gameObject.SetActive(false);
        base.ReturnItem(item);
    }
    
    /// <summary>
    /// Takes from the queue when it holds items and otherwise calls CreateItem, so the pool grows
    /// when needed; the result is activated either way.
    /// </summary>
    public override ShotGun GetItem()
    {
        if (items.Count > 0)
        {
            temp = items.Dequeue();
            temp.gameObject.SetActive(true);
            return temp;
        }
        temp = CreateItem();
        temp.gameObject.SetActive(true);
        return temp;
    }
}
