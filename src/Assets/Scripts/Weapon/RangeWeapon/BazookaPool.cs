/*
 * Pool of bazookas that deactivates them on return and activates them on GetItem. GetItem creates
 * a new one only while the queue is empty and createdItemCount is below initialCount. Otherwise an
 * empty queue yields null.
 */
using UnityEngine;

public class BazookaPool : Pool<Bazooka>
{
    private static BazookaPool instance;
    public static BazookaPool Instance => instance;

    Bazooka temp;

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
        SetInitialPosition(Vector3.one * 1000f);
        Warm(20);
    }
    #endregion

    public override void ReturnItem(Bazooka item)
    {
        // Deactivating also stops any coroutine the bazooka still runs, such as an in-flight
        // WaitForDie.
        item.gameObject.SetActive(false);
        base.ReturnItem(item);
    }

    public override Bazooka GetItem()
    {
        if(items.Count == 0 && createdItemCount < initialCount)
        {
            temp = CreateItem();
            temp.gameObject.SetActive(true);
            return temp;
        }
        if (items.Count > 0)
        {
            temp = items.Dequeue();
            temp.gameObject.SetActive(true);
            return temp;
        }
        return null;
    }
}
