/*
 * After counting down m_StartDelay, moves the target's anchored position up by m_ScrollSpeed units
 * per second. Once y passes m_EndPos, it snaps y back to m_WrapStart and keeps x.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class AutoScroll : MonoBehaviour 
{
	public RectTransform m_Target;
	public float m_ScrollSpeed;
	public float m_StartDelay;
	public float m_WrapStart;
	public float m_EndPos;

	//---------------------------------------------------------------------------
	private void Update(){
		if(m_StartDelay > 0)
		{
			m_StartDelay -= Time.deltaTime;
			return;
		}

		m_Target.anchoredPosition += new Vector2(0, m_ScrollSpeed * Time.deltaTime);

		if(m_Target.anchoredPosition.y > m_EndPos)
		{
			m_Target.anchoredPosition = new Vector2(m_Target.anchoredPosition.x, m_WrapStart);
		}
	}
}
