/*
 * A pooled floating popup. Show places it, sets the text and an optional icon, and restarts its
 * timer. Each frame it then rises at m_MoveSpeed and fades out, and it returns itself to the pool
 * once m_MoveTime has passed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MiningRewardIndicator : PooledObject
{
	public TextMeshProUGUI m_CountText;
	public Image m_IconImage;
	public CanvasGroup m_CanvasGroup;

	public float m_MoveTime;
	public float m_MoveSpeed;
	float m_Time;

	public void Show(Vector3 position, Sprite iconImage, string countText)
	{
		transform.position = position;

		if (m_CountText != null)
		{
			m_CountText.text = countText;
		}
		if (m_IconImage != null)
		{
			// A null icon hides the icon object, so text-only popups show no empty image.
			m_IconImage.gameObject.SetActive(iconImage != null);
			m_IconImage.sprite = iconImage;
		}

		m_Time = 0.0f;
	}

	void Update ()
	{
		m_Time += Time.deltaTime;

		// Gives progress from 0 to 1. For example, with m_MoveTime 2, a time of 0.5 gives 0.25,
		// and the popup recycles once progress reaches 1.
		float normalTime = Mathf.Clamp01(m_Time / m_MoveTime);
		if (normalTime >= 1.0f)
		{
			Recycle();
			return;
		}

		transform.position += new Vector3(0.0f, m_MoveSpeed * Time.deltaTime, 0.0f);
		if (m_CanvasGroup != null)
		{
			m_CanvasGroup.alpha = Mathf.SmoothStep(1.0f, 0.0f, normalTime);
		}
	}
}
