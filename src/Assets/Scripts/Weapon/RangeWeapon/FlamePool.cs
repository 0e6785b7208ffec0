/*
 * Pool of flamethrowers that deactivates them on return and activates them on GetItem. When the
 * queue is empty, GetItem calls CreateItem instead of returning null, with no check against a
 * limit.
 */
using UnityEngine;

public class FlamePool : Pool<Flame>
{
    private static FlamePool instance;
    public static FlamePool Instance => instance;

    Flame temp;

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
        Warm(Values.Instance.FlameCount);
    }
    #endregion

    public override void ReturnItem(Flame item)
    {
        // Deactivating also hides the line; OnEnable resets its points and width on reuse.
        item.gameObject.SetActive(false);
        base.ReturnItem(item);
    }

    public override Flame GetItem()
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
