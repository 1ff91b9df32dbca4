/*
 * Copies the current arena's preview sprite and name from the VsMatch singleton into the assigned
 * image and text, once, in Awake. It does nothing when no arena is set, and it skips any target
 * that is not assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ArenaDetailsSetter : MonoBehaviour
{
	public Image m_PreviewImage;
	public TextMeshProUGUI m_TitleText;

	// Use this for initialization
	void Awake ()
	{
		if (VsMatch.Instance == null || VsMatch.Instance.m_CurrentArena == null)
			return;

		if (m_PreviewImage != null)
		{
			m_PreviewImage.sprite = VsMatch.Instance.m_CurrentArena.PreviewImage;
		}

		if (m_TitleText != null)
		{
			m_TitleText.text = VsMatch.Instance.m_CurrentArena.Name;
		}
	}
}
