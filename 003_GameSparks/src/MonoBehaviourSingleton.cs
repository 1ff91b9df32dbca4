using UnityEngine;

/// <summary>
/// Lazily finds or creates one instance of T and keeps it across scene loads; the cache is per
/// holder object, not static.
/// </summary>
public class MonoBehaviourSingleton<T> where T : MonoBehaviour
{
    private T m_Instance;

    public T GetSingletonInstance()
    {
        if (m_Instance != null)
        {
            return m_Instance;
        }

        // Search existing scene for instance
        T instance = GameObject.FindObjectOfType<T>();
        if (null == instance)
        {
            // Create new game object with desired type if can't find
            var obj = new GameObject(typeof(T).Name);
            instance = obj.AddComponent<T>();
        }

        // DontDestroyOnLoad only applies to root objects, so the instance is detached first.
        instance.transform.SetParent(null);

        GameObject.DontDestroyOnLoad(instance.gameObject);
        m_Instance = instance;
        return m_Instance;
    }
}
