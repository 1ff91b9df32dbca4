/*
 * Display looks up the forged item and fills in its name and slot. It then opens the first
 * PopupBase under this object's parent, searching inactive objects too, and plays the success
 * sound. Because OnDisable logs the close, any deactivation counts as closing.
 */
using UnityEngine;
using TMPro;
using BrickWars.Analytics.Events;

public class ForgeSuccessPopup : MonoBehaviour
{
	[Header("GameObject Links")]
	[Tooltip("Item Text")]
	public TextMeshProUGUI m_itemText;

	[Tooltip("Inventory slot display for the created item")]
	public InventorySlot m_CreatedItem;

	[Tooltip("Sound to play when forging is successful")]
	public ISound m_SuccessSound;

	public void Display(BrickWarsUser.Item createdItem)
	{
		ItemDetails lItemDetails = GlobalConfig.Instance.GetItemDetails(createdItem.m_ItemId);

		// If no item details are found, the name and slot are left unchanged, but the popup still
		// opens.
		if (lItemDetails != null && m_itemText != null)
		{
			m_itemText.text = lItemDetails.Name;
		}

		if (lItemDetails != null && m_CreatedItem != null)
		{
			m_CreatedItem.Populate(createdItem.m_ItemId, createdItem.m_ItemCount);
		}


		//Open success popup
		var lPopup = transform.parent.GetComponentInChildren<PopupBase>(true);
		// The popup is found from the parent, so it may be a sibling or this object itself.
		if (lPopup)
		{
			lPopup.ShowPopup();
		}

		if (m_SuccessSound != null)
		{
			m_SuccessSound.Play(AudioManager.Instance, Vector3.zero);
		}
	}

	public void OnDisable()
	{
		ui_interact_forge_success.Submit(ui_interact_forge_success.location.close);
	}
}
