/*
 * Jitters m_Target around its resting position for a set time after Begin is called, then puts it
 * back where it started.
 */
using UnityEngine;

[AddComponentMenu("Game Components/Shake Position (Not for Sim)")]
public class Shake : MonoBehaviour {

	[Header("Configuration")]
	[Tooltip("The object to be shaken when this Behaviour is enabled")]
	public GameObject m_Target;
	[Tooltip("Per-Axis Shake scale")]
	public Vector3 m_AxisScale;
	[Tooltip("Max distance on each axis that the object should move while shaking")]
	public float m_Intensity;
	[Tooltip("How long in seconds this shake will last")]
	public float m_Duration;

	// Local State
	private float m_TimeRemaining = 0.0f;
	private Vector3 m_InitialPosition;

	public void Begin()
	{
		// Records the rest position only when no shake is running, so calling Begin mid-shake adds
		// time and does not capture an already displaced position.
		if(m_TimeRemaining <= 0)
		{
			m_InitialPosition = m_Target.transform.position;
		}
		m_TimeRemaining += m_Duration;
	}

	void Update () 
	{
		if(m_TimeRemaining > 0)
		{
			m_TimeRemaining -= Time.fixedDeltaTime;

			// Clean up at the end of shake and reset position
			if(m_TimeRemaining <= 0)
			{
				m_Target.transform.position = m_InitialPosition;
				return;
			}

			// Each frame picks a magnitude between a quarter and all of m_Intensity, scaled per
			// axis; the integer Range returns 0..99, so 51 of the 100 values keep an axis
			// positive.
			float magnitude = UnityEngine.Random.Range(m_Intensity * 0.25f, m_Intensity);
			Vector3 offset = m_AxisScale * magnitude;
			offset.x = offset.x * (UnityEngine.Random.Range(0, 100) <= 50?1.0f:-1.0f);
			offset.y = offset.y * (UnityEngine.Random.Range(0, 100) <= 50?1.0f:-1.0f);
			offset.z = offset.z * (UnityEngine.Random.Range(0, 100) <= 50?1.0f:-1.0f);

			m_Target.transform.position = m_InitialPosition + offset;
		}
	}
}
