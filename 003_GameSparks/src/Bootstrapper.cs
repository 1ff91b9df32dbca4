/*
 * Loads the configured scene on the first Update, then disables itself so the load happens only
 * once.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

public class Bootstrapper : MonoBehaviour
{
	[Tooltip("This scene will be loaded immediately.")]
	public string m_LoadScene;

	void Start()
	{
	}

	void Update()
	{
		SceneManager.LoadScene(m_LoadScene);
        enabled = false;
	}
}
