using UnityEngine;

/// <summary>
/// Marks the root object of an additively loaded scene so that SceneLoader can find it.
/// </summary>
public class SceneRoot : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
