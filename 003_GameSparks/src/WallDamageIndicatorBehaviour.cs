/*
 * Damage popup that shows half the damage amount to one decimal place, e.g. 5 becomes "-2.5".
 */
using UnityEngine;

public class WallDamageIndicatorBehaviour : GenericIndicatorBehaviour
{
	public void Spawn(Vector3 worldPos, int damageAmount)
	{
		Spawn(worldPos);

		if(m_TextMesh != null)
		{
			string damageText = (damageAmount / 2.0f).ToString("N1");
			m_TextMesh.text = "-" + damageText;
		}
	}
}
