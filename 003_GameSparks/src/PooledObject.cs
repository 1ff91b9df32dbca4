/*
 * Component on pooled instances: Init records the owning pooler and activates the object, and
 * Recycle deactivates it, runs the OnRecycled hook, then hands it back to that pooler or destroys
 * it when it has no owner.
 */
using UnityEngine;

public class PooledObject : MonoBehaviour
{
    private ObjectPooler m_pooler;

    public virtual void OnRecycled()
    {
    }

    public void Init(ObjectPooler pooler)
    {
        m_pooler = pooler;
        gameObject.SetActive(true);
    }

    public void Recycle()
    {
        gameObject.SetActive(false);
        OnRecycled();

        if (m_pooler != null)
        {
            m_pooler.RecycleObject(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public bool IsOwnedBy(ObjectPooler pooler)
    {
        return m_pooler == pooler;
    }

    public void RemovePoolOwnership()
    {
        m_pooler = null;
    }
}
