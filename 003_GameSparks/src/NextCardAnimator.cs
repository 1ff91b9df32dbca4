/*
 * Animates a copy of the next-card widget moving from its own position to a target slot.
 * BeginAnimation records the slot's position and scale, hides the slot by setting its scale to
 * zero, and spawns a clone configured with the card. Update then moves and scales the clone along
 * a cubic ease-in curve. When the timer reaches m_AnimTime, it restores the slot's scale and
 * destroys the clone.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NextCardAnimator : MonoBehaviour {
	
	public RectTransform m_OriginalNextCard;

	public RectTransform m_TargetCardSlot;

	public float m_AnimTime;

	private float m_Timer;

	private RectTransform m_AnimatingCard;

	private Vector3 m_TargetPosition;

	private Vector2 m_StartingScale;
	private Vector2 m_TargetScale;

	private Vector2 m_TargetOriginalSize;

	private bool m_Active;

	public void BeginAnimation(Deck.Card deckCard)
	{
		m_TargetPosition = m_TargetCardSlot.position;
		m_TargetScale	= m_TargetCardSlot.localScale;

		m_StartingScale	= m_OriginalNextCard.localScale;

		m_TargetOriginalSize	= m_TargetCardSlot.localScale;
		// The slot stays invisible until the clone arrives and the slot is restored in Update.
		m_TargetCardSlot.localScale	= Vector2.zero;

		m_AnimatingCard = Instantiate(m_OriginalNextCard, m_OriginalNextCard.parent);
		m_Timer = 0;
		m_Active = true;

		UnitButton	unitButton = m_AnimatingCard.GetComponent<UnitButton>();

		if (unitButton)
		{
			unitButton.Configure(deckCard);
		}
	}
	
	float easeOut(float time, float from, float to, float duration)
	{
		float easeTime =	(time / duration) - 1.0f;
		return to * ((easeTime * easeTime * easeTime) + 1.0f) + from;
	}

	float easeIn(float t, float b, float c, float d)
	{
		float easeTime = t / d;
		// The curve is cubic: at half the duration the ratio is 0.125, so the card starts slowly
		// and speeds up.
		return c * easeTime * easeTime * easeTime + b;
	}

	void Update()
	{
		if (!m_Active)
		{
			return;
		}
		// The timer is clamped to m_AnimTime, so the animation ends exactly when that time is reached.
		m_Timer = Mathf.Min(m_Timer + Time.deltaTime, m_AnimTime);

		float	ratio = easeIn(m_Timer, 0, 1, m_AnimTime);

		m_AnimatingCard.transform.position = Vector3.Lerp(m_OriginalNextCard.position, m_TargetPosition, ratio);

		m_AnimatingCard.localScale = Vector2.Lerp(m_StartingScale, m_TargetScale, ratio);

		if (m_Timer >= m_AnimTime)
		{
			m_TargetCardSlot.localScale = m_TargetOriginalSize;
			m_Active = false;
			Destroy(m_AnimatingCard.gameObject);
		}
	}
}
