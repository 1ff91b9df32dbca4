/*
 * Shows the player's mana against a card's cost as text such as "3/4" until the cost becomes
 * affordable, then blanks itself; only a new Init can turn it back on. It starts disabled if the
 * card is already affordable at Init.
 */
using UnityEngine;
using TMPro;

public class CostIndicator : MonoBehaviour 
{
	Player m_Player;
	int m_Cost;
	TextMeshPro m_TextComponent;
	bool m_CouldAfford;
	bool m_Enabled;
	
	public bool CanAfford
	{
		get
		{
			if(m_Player == null)
				return false;

			return m_Player.ManaInt >= m_Cost;
		}
	}

	public void Init(Player player, Deck.Card unitData)
	{
		m_Player = player;
		m_Cost = unitData.Details.ManaCost;
		m_TextComponent = GetComponent<TextMeshPro>();
		
		if(GameManager.s_LocalPlayerID == 1)
		{
			transform.rotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
		}
		else
		{
			transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
		}

		m_Enabled = !CanAfford;
		if(!m_Enabled)
			m_TextComponent.text = string.Empty;
	}

	private void Update()
	{
		if(!m_Enabled)
		{
			if(m_TextComponent)
				m_TextComponent.text = string.Empty;
			return;
		}

		// The cost must be affordable on two frames in a row: e.g. mana rising to 4 against a cost
		// of 4 shows "4/4" for one frame, and the next frame disables the indicator.
		if(CanAfford && m_CouldAfford)
		{
			m_Enabled = false;
			m_TextComponent.text = string.Empty;
		}
		
		m_CouldAfford = CanAfford;
		m_TextComponent.text = m_Player.ManaInt + "/" + m_Cost;
	}
}
