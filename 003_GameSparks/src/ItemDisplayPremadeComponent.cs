/*
 * Shows an ItemSet in a fixed, inspector-assigned list of slots rather than instantiating prefabs.
 * Items are sorted by rarity and every slot is hidden. The first slots are then filled in order
 * with icon, count and rarity colour, and items beyond the slot count are not shown.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemDisplayPremadeComponent : MonoBehaviour
{
    [System.Serializable]
    public class ItemSlot
    {
        /// <summary>
        /// Any of these links may be left unset; PopulateUI skips the matching step.
        /// </summary>
        public GameObject m_Object;
        public Image m_Icon;
        public TextMeshProUGUI m_CountText;
        public ColourSetter m_RarityColourSetter;
    }

    public List<ItemSlot> m_ItemSlots;
   
    public void PopulateUI(ItemSet items)
    {
        // sort items by rarity
        items.m_Items.Sort((a, b) =>
        {
            ItemDetails ad = GlobalConfig.Instance.GetItemDetails(a.m_ItemId);
            ItemDetails bd = GlobalConfig.Instance.GetItemDetails(b.m_ItemId);
            if (ad == null || bd == null)
                return (ad == null).CompareTo(bd == null);
            return ad.Rarity.CompareTo(bd.Rarity);
        });

        for (int i = 0; i < m_ItemSlots.Count; i++)
        {
            if (m_ItemSlots[i].m_Object != null)
            {
                m_ItemSlots[i].m_Object.SetActive(false);
            }
        }

        // A slot whose item has no details stays hidden but still uses up that position, so later
        // items do not shift into it.
        int count = Mathf.Min(items.m_Items.Count, m_ItemSlots.Count);
        for (int i = 0; i < count; i++)
        {
            if (m_ItemSlots[i].m_Object == null)
                continue;

            var itemDetails = GlobalConfig.Instance.GetItemDetails(items.m_Items[i].m_ItemId);
            if (itemDetails == null)
                continue;

            m_ItemSlots[i].m_Object.SetActive(true);

            if (m_ItemSlots[i].m_Icon != null)
            {
                m_ItemSlots[i].m_Icon.sprite = itemDetails.Sprite;
            }

            if (m_ItemSlots[i].m_CountText != null)
            {
                // N0 gives a grouped whole number, for example 12345 as 12,345 under an English
                // culture.
                m_ItemSlots[i].m_CountText.text = items.m_Items[i].m_ItemCount.ToString("N0");
            }

            if (m_ItemSlots[i].m_RarityColourSetter != null)
            {
                m_ItemSlots[i].m_RarityColourSetter.SetColour(GlobalConfig.Instance.GetRaritySettings(itemDetails.Rarity).m_ColourName);
            }
        }
    }
}
