/*
 * Keeps inactive copies of a PooledObject prefab under this object's transform and hands them out
 * on request. GetObject dequeues an instance, resets its transform to the prefab's, marks this
 * pooler as its owner and tracks it as handed out; the object later returns through
 * PooledObject.Recycle, which calls RecycleObject to queue it again. When the queue is empty,
 * m_emptyPoolBehaviour decides whether to return null, add one instance or add m_size more.
 * SetupPool rebuilds the pool for a new prefab.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPooler : MonoBehaviour
{
    /// <summary>
    /// Initial instance count, and also how many are added each time the pool grows under
    /// DoubleSize.
    /// </summary>
    public uint m_size;
    public PooledObject m_prefab;
    private Queue<PooledObject> m_pool = new Queue<PooledObject>();
    private List<PooledObject> m_objectsOutOfPool = new List<PooledObject>();

    public enum EmptyPoolBehaviour { ReturnNull, GrowByOne, DoubleSize }
    public EmptyPoolBehaviour m_emptyPoolBehaviour;

    private void Awake()
    {
        if (m_prefab != null)
        {
            SetupPool(m_prefab);
        }
    }

    public void SetupPool(PooledObject prefab)
    {
        if (prefab == null)
        {
            Debug.LogWarning("ObjectPooler not creating pool of null objects. Please set a valid prefab.", this);
            return;
        }

        m_prefab = prefab;

        // Objects still handed out lose their owner instead of being destroyed, so when they are
        // recycled later they destroy themselves rather than joining the new pool.
        foreach (PooledObject recyclableObject in m_objectsOutOfPool)
        {
            recyclableObject.RemovePoolOwnership();
        }
        foreach (PooledObject poolObject in m_pool)
        {
            Destroy(poolObject.gameObject);
        }

        m_pool.Clear();

        // Only m_size fresh instances are made, however large the old pool had grown.
        InstantiateNewObjects(m_size);
    }

    private void InstantiateNewObjects(uint count)
    {
        if (m_prefab == null)
        {
            Debug.LogWarning("ObjectPooler prefab is null, not going to instantiate new objects.", this);
            return;
        }

        for (int i = 0; i < count; ++i)
        {
            PooledObject obj = Instantiate(m_prefab);
            if (obj == null)
            {
                Debug.LogError("Failed to instantiate pooled object");
                continue;
            }

            // Instances are parented here and start inactive; PooledObject.Init activates them
            // when handed out.
            obj.transform.parent = gameObject.transform;
            obj.gameObject.SetActive(false);
            m_pool.Enqueue(obj);
        }
    }

    public GameObject GetObject()
    {
        if (m_pool.Count == 0)
        {
            switch (m_emptyPoolBehaviour)
            {
                case EmptyPoolBehaviour.ReturnNull:
                    Debug.LogError("Trying to get an object from an empty pool", gameObject);
                    return null;
                case EmptyPoolBehaviour.GrowByOne:
                    InstantiateNewObjects(1);
                    break;
                case EmptyPoolBehaviour.DoubleSize:
                    // Adds m_size instances, which doubles the pool only while its total is still
                    // m_size; with m_size 0 nothing is added and null is returned below.
                    InstantiateNewObjects(m_size);
                    break;
                default:
                    return null;
            }
        }

        // Still empty if instantiation failed or nothing was added.
        if (m_pool.Count == 0)
        {
            return null;
        }

        PooledObject poolObject = m_pool.Dequeue();

        Transform poolObjectTransform = poolObject.transform;
        Transform prefabTransform = m_prefab.transform;

        // Position, rotation and local scale are copied from the prefab so a reused object starts
        // like a fresh instance.
        poolObjectTransform.position = prefabTransform.position;
        poolObjectTransform.rotation = prefabTransform.rotation;
        poolObjectTransform.localScale = prefabTransform.localScale;

        poolObject.Init(this);

        m_objectsOutOfPool.Add(poolObject);

        return poolObject.gameObject;

    }

    public void RecycleObject(PooledObject obj)
    {
        // Objects owned by another pooler, or by none, go to Destroy instead of being queued.
        if (!obj.IsOwnedBy(this))
        {
            Debug.LogError("Trying to recycle a PooledObject with an ObjectPooler that doesn't own it");
            Destroy(obj);
            return;
        }

        // The object is already inactive here, because PooledObject.Recycle deactivates it before
        // calling this.
        obj.transform.parent = transform;
        m_pool.Enqueue(obj);
        m_objectsOutOfPool.Remove(obj);
    }
}
