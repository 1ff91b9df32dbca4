/*
 * Shows the details of one selected item: name, description, owned quantity and a preview slot,
 * plus rarity name and colour when those fields are wired. An unknown item id clears the panel
 * instead, with empty text, an empty preview slot and "0/0".
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class InventoryDetailsPanel : MonoBehaviour
{
    public TextMeshProUGUI m_NameText;
    public TextMeshProUGUI m_DescriptionText;
    public InventorySlot m_SelectedItemDisplay;
    public TextMeshProUGUI m_QuantityText;
    public TextMeshProUGUI m_RarityText;
    public ColourSetter m_RarityTextColourSetter;

    public void Populate(int itemId)
    {
        var itemDetails = GlobalConfig.Instance.GetItemDetails(itemId);
        if (itemDetails == null)
        {
            m_NameText.text = string.Empty;
            m_DescriptionText.text = string.Empty;
            m_SelectedItemDisplay.Populate(0, 0);
            m_QuantityText.text = "0/0";
            if (m_RarityText != null)
            {
                m_RarityText.text = string.Empty;
            }
            return;
        }

        var localUser = BrickWarsUser.GetLocalUser();
        int itemCount = localUser.GetItemCount(itemId);
        
        m_NameText.text = itemDetails.Name;
        m_DescriptionText.text = itemDetails.Description;
        // "N0" adds group separators and no decimals, e.g. 12345 shows as "12,345" under an
        // English culture.
        m_QuantityText.text = itemCount.ToString("N0");

        m_SelectedItemDisplay.Populate(itemId, itemCount);
        
        var rarityDetails = GlobalConfig.Instance.GetRaritySettings(itemDetails.Rarity);
        if (m_RarityText != null)
        {
            m_RarityText.text = rarityDetails.m_DisplayName;            
        }

        if (m_RarityTextColourSetter != null)
        {
            m_RarityTextColourSetter.SetColour(rarityDetails.m_ColourName);
        }
    }
}
