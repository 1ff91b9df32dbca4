/*
 * Popup for spent mana: it adds a cost text such as "-3" and a unit name to the base popup, and
 * fades both with the alpha that the base Update computes.
 */
using UnityEngine;
using TMPro;

public class SpendManaIndicatorBehaviour : GenericIndicatorBehaviour
{
	public TextMeshPro m_CostTextObj;
	public TextMeshPro m_NameTextObj;

	public void Spawn(Vector3 worldPos, string unitName, int spendAmount)
	{
		Spawn(worldPos);

		if(m_CostTextObj != null)
		{
			m_CostTextObj.text = "-" + spendAmount;
		}

		if(m_NameTextObj != null)
		{
			m_NameTextObj.text = unitName;
		}
	}

	protected override void Update()
	{
		// The base call must run first, so that m_Alpha holds this frame's value.
		base.Update();

		if(m_CostTextObj != null)
		{
			Color costColour = m_CostTextObj.color;
			costColour.a = m_Alpha;
			m_CostTextObj.color = costColour;
		}

		if(m_NameTextObj != null)
		{
			Color nameColour = m_NameTextObj.color;
			nameColour.a = m_Alpha;
			m_NameTextObj.color = nameColour;
		}
	}
}
