/*
 * Renders a preview of a block formation with its own camera, only on demand. SetFormation
 * configures the preview and the game manager's current layout, moves the preview objects to the
 * BlockPreviewScene layer and marks the scene dirty, and the next Update renders the camera once.
 */
using UnityEngine;

public class BlockCardScene : MonoBehaviour
{
	public GameObject m_Scene;
	public Camera m_Camera;
	public BlockFormation m_BlockFormation;

	private bool m_SceneDirty = false;

	private static BlockCardScene s_Instance = null;
	public static BlockCardScene Instance
	{
		get
		{
			if(s_Instance == null)
			{
				s_Instance = GameObject.FindObjectOfType<BlockCardScene>();
			}
			return s_Instance;
		}
	}

	// Use this for initialization
	void Start()
	{
		// With the camera deactivated it no longer renders by itself; Update draws it manually
		// with Render, and only after a change.
		m_Camera.gameObject.SetActive(false);
	}

	private void SetLayerAllChildren(GameObject root, int layer)
	{
		root.layer = layer;
		var children = root.transform.childCount;
		for(int i = 0; i < children; i++)
		{
			var child = root.transform.GetChild(i).gameObject;
			child.layer = layer;
			SetLayerAllChildren(child, layer);
		}
	}

	public void SetFormation(BlockLayout layout)
	{
		m_BlockFormation.Configure(layout.AsFlatArray(), flipFormation: false, haveCannotPlaceIndicators: false);
		GameManager.s_Instance.m_CurrentFormationLayout.Configure(layout.AsFlatArray());

		int layer = LayerMask.NameToLayer("BlockPreviewScene");
		SetLayerAllChildren(m_BlockFormation.gameObject, layer);
		m_SceneDirty = true;
	}

	// Update is called once per frame
	void Update()
	{
		if(m_SceneDirty)
		{
			m_SceneDirty = false;
			m_Camera.Render();
		}
	}
}
