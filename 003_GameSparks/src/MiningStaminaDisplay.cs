using System;
using TMPro;
using UnityEngine;

public class MiningStaminaDisplay : MonoBehaviour
{
	public TextMeshProUGUI m_DisplayText;
	public ProgressBar m_ProgressBar;

	private BrickWarsUser m_User;

	void Awake()
	{
		m_User = BrickWarsUser.GetLocalUser();
	}

	// Update is called once per frame
	void Update ()
	{
		// Update display using stamina still stored in mine (i.e. don't do any logic to update stamina here)
		float stamina = (int)m_User.GetMiningStamina();
		float maxStamina = GlobalConfig.Instance.m_GameTable.GameData.max_mining_stamina;

		if (m_DisplayText != null)
		{
			m_DisplayText.text = string.Format("{0}/{1}", (int)Math.Floor(stamina), (int)maxStamina);
		}
		if (m_ProgressBar != null)
		{
			// Example: 7 of 20 stamina fills 0.35 of the parent width.
			m_ProgressBar.FillFraction = stamina / maxStamina;
		}
	}
}
