using UnityEngine;

/// <summary>
/// Spins this object about its own Z axis at m_RotationSpeed degrees per second, independent of
/// frame rate.
/// </summary>
public class UIComponentRotate : MonoBehaviour
{
	public float m_RotationSpeed;

	// Update is called once per frame
	void Update ()
	{
		transform.Rotate(Vector3.forward, m_RotationSpeed * Time.deltaTime, UnityEngine.Space.Self);	
	}
}
