/*
 * Pool of bullets pre-filled with Values.Instance.BulletCount items. A returned bullet stays
 * active and is only moved to (2000, 2000) and queued. Bullet.Die stops its motion and trail
 * before that.
 */
using UnityEngine;

public class BulletPool : Pool<Bullet>
{
    private static BulletPool instance;
    public static BulletPool Instance => instance;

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
        SetInitialPosition(Vector3.one * 2000f);
        Warm(Values.Instance.BulletCount);
    }
    #endregion

    public override void ReturnItem(Bullet item)
    {
        item.Rigidbody.position = initialPosition;
        items.Enqueue(item);
    }
}
