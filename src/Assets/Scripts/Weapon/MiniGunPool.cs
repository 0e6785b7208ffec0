/*
 * Scene singleton pool of MiniGun weapons. Returned items are deactivated before going back to the
 * queue, and handed-out items are activated.
 */
using UnityEngine;

public class MiniGunPool : Pool<MiniGun>
{
    static MiniGunPool instance;
    MiniGun temp;

    public static MiniGunPool Instance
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
        Warm(Values.Instance.MiniGunCount);
    }
    
    /// <summary>
    /// Deactivating first keeps a pooled gun from running while it waits in the queue.
    /// </summary>
    public override void ReturnItem(MiniGun item)
    {
        item.gameObject.SetActive(false);
        base.ReturnItem(item);
    }
    
    /// <summary>
    /// Takes from the queue when it holds items and otherwise calls CreateItem, so the pool grows
    /// when needed; the result is activated either way.
    /// </summary>
    public override MiniGun GetItem()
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
