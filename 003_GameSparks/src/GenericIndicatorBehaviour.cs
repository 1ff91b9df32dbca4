/*
 * Short-lived world-space popup. Spawn places, activates and orients it and caches its text, image
 * and sprite components; each Update then fades those towards transparent and drifts the object
 * upward until m_Lifetime has passed, when it destroys itself. Both steps destroy the popup at
 * once when HUD popups are turned off in the debug config.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GenericIndicatorBehaviour : MonoBehaviour
{
	protected TextMeshPro m_TextMesh;
	protected Image m_Image;
	protected SpriteRenderer m_SpriteRenderer;
	protected CanvasGroup m_CanvasGroup;

	protected float m_Timer;
	public float m_Lifetime = 1.0f;
	protected float m_Alpha = 1.0f;

	public void Spawn(Vector3 worldPos)
	{
		if(!GlobalConfig.Debug.ShowHUDPopups)
		{
			Destroy(gameObject);
			return;
		}

		transform.position = worldPos;
		gameObject.SetActive(true);
		m_Timer = 0.0f;

		// Player 1 gets a 180 degree turn about Y, as CostIndicator also does.
		if(GameManager.s_LocalPlayerID == 1)
		{
			transform.rotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
		}
		else
		{
			transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
		}

		m_TextMesh = GetComponent<TextMeshPro>();
		m_CanvasGroup = GetComponent<CanvasGroup>();
		m_Image = GetComponentInChildren<Image>();
		m_SpriteRenderer = GetComponentInChildren<SpriteRenderer>();
	}

	protected virtual void Update()
	{
		if(!GlobalConfig.Debug.ShowHUDPopups)
		{
			Destroy(gameObject);
			return;
		}

		m_Timer += Time.deltaTime;
		if(m_Timer >= m_Lifetime)
		{
			Destroy(gameObject);
			return;
		}

		// Linear fade: with a lifetime of 1, a timer of 0.25 gives alpha 0.75. A lifetime of 0 or
		// less destroys the popup on its first Update.
		float alpha = 1.0f - m_Timer / m_Lifetime;
		// Stored so that subclasses can fade their own extra texts by the same amount.
		m_Alpha = alpha;

		if(m_TextMesh)
		{
			Color textColour = m_TextMesh.color;
			textColour.a = alpha;
			m_TextMesh.color = textColour;
		}

		if(m_Image)
		{
			Color imageColour = m_Image.color;
			imageColour.a = alpha;
			m_Image.color = imageColour;
		}

		if(m_SpriteRenderer)
		{
			Color spriteColour = m_SpriteRenderer.color;
			spriteColour.a = alpha;
			m_SpriteRenderer.color = spriteColour;
		}

		transform.Translate(0.0f, 1.0f * Time.deltaTime, 0.0f);
	}
}
