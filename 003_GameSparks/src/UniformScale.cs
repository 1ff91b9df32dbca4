/*
 * Copies m_Scale into the X and Y local scale, keeping Z, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UniformScale : MonoBehaviour {

	private float m_PrevScale;
	public float m_Scale = 1.0f;

	void Update () {
		// The scale is written only when m_Scale changes.
		if (m_Scale == m_PrevScale) {
			return;
		}
		transform.localScale = new Vector3(m_Scale,m_Scale,transform.localScale.z);
		m_PrevScale = m_Scale;	
	}
}
