using System.Collections.Generic;
using UnityEngine;

// Base of the object pools and the character managers. Warm creates the items up front as children of the pool, at
// initialPosition (off the map), and queues them. GetItem hands out a queued item or null when none is left; the
// caller places and activates it. ReturnItem queues an item again; subclasses park and deactivate it first.
// Items keep the active state of the prefab while they wait: bullets and power-ups stay active and are only moved
// away, the others are switched off by their pool.
public class Pool<T> : MonoBehaviour where T : MonoBehaviour
{
    public T prefab;

    protected Queue<T> items = new Queue<T>();
    protected T tempItem;
    protected Vector3 initialPosition;
    protected int initialCount;
    protected int createdItemCount;

    protected void SetInitialPosition(Vector3 position)
    {
        initialPosition = position;
    }

    protected void Warm(int count)
    {
        initialCount = count;

        for (int i = 0; i < count; i++)
        {
            items.Enqueue(CreateItem());
        }
    }

    // Creates one more item; it is not queued, the caller owns it.
    protected T CreateItem()
    {
        T item = Instantiate(prefab, initialPosition, Quaternion.identity, transform);
        createdItemCount++;
        return item;
    }

    public virtual T GetItem()
    {
        if (items.Count > 0)
        {
            tempItem = items.Dequeue();
            return tempItem;
        }
        return null;
    }

    public virtual void ReturnItem(T item)
    {
        items.Enqueue(item);
    }

    // How many items this pool has made, in the queue or in use.
    public int GetItemCount()
    {
        return createdItemCount;
    }
}
