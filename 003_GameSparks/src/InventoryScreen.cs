/*
 * Hides the forge popup at start; the forge button logs a loot-screen analytics event and then
 * opens the popup.
 */
using UnityEngine;
using BrickWars.Analytics.Events;

public class InventoryScreen : MonoBehaviour
{
	public PopupBase m_ForgePopup;

	void Start()
	{
		if (m_ForgePopup != null)
		{
			m_ForgePopup.gameObject.SetActive(false);
		}
	}

	public void UI_Forge()
	{
		ui_interact_loot_screen.Submit(ui_interact_loot_screen.location.forge);
		m_ForgePopup.ShowPopup();
	}
}
