/*
 * Pool of chargeable lasers that deactivates them on return and reactivates them on GetItem.
 * GetItem returns null when the queue is empty and creates none itself. Reactivation runs the
 * laser's OnEnable, which resets its charge.
 */
using UnityEngine;

public class ChargeableLaserPool : Pool<ChargeableLaser>
{
    private static ChargeableLaserPool instance;
    public static ChargeableLaserPool Instance => instance;

    ChargeableLaser temp;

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
    public override void ReturnItem(ChargeableLaser item)
    {
        // Deactivating also stops a running FireLaser coroutine.
        item.gameObject.SetActive(false);
        base.ReturnItem(item);
    }

    public override ChargeableLaser GetItem()
    {
        if (items.Count > 0)
        {
            temp = items.Dequeue();
            temp.gameObject.SetActive(true);
            return temp;
        }
        return null;
    }
}
