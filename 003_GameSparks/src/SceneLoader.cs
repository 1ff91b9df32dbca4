/*
 * Loads a named scene additively in Awake. Once it arrives, the first root object carrying
 * SceneRoot is kept, and that root is then activated and deactivated along with this component.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    public string m_SceneName;

    private SceneRoot m_RootObject;

    // Start is called before the first frame update
    void Awake()
    {
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        // Subscribing first ensures the sceneLoaded callback is in place when the additive load
        // finishes.
        SceneManager.LoadScene(m_SceneName, LoadSceneMode.Additive);
    }

    private void OnEnable()
    {
        // The root is unset until the scene has loaded, so enabling or disabling before then has
        // no effect.
        if(m_RootObject)
        {
            m_RootObject.gameObject.SetActive(true);
        }
    }

    private void OnDisable()
    {
        if (m_RootObject)
        {
            m_RootObject.gameObject.SetActive(false);
        }
    }

    private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Ignores other scenes, matched by name or path, and any load after a root has been found.
        if (m_RootObject != null || (scene.name != m_SceneName && scene.path != m_SceneName))
        {
            return;
        }
        foreach(var obj in scene.GetRootGameObjects())
        {
            var rootObj = obj.GetComponent<SceneRoot>();
            if (rootObj != null)
            {
                m_RootObject = rootObj;
                break;
            }
        }
    }
}
