/*
 * Shows a fill fraction by setting this rect's width to that fraction of its parent's width. For
 * example, 0.5 of a 200-wide parent gives 100.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class ProgressBar : MonoBehaviour
{
	RectTransform m_Rect;
	RectTransform m_ParentRect;

	void Awake()
	{
		m_Rect = GetComponent<RectTransform>();
		m_ParentRect = m_Rect.parent.GetComponent<RectTransform>();
	}

	public float FillFraction
	{
		set
		{
			m_Rect.sizeDelta = new Vector2(value * m_ParentRect.sizeDelta.x, m_Rect.sizeDelta.y);
		}
	}
}
