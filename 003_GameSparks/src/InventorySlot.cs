/*
 * One cell of the inventory grid. Populate stores an item id and shows its icon, count and rarity
 * colour, or hides icon and count when the id has no details. Pressing a slot deselects every
 * InventorySlot under the same parent, highlights itself and logs an analytics event. Selecting
 * pushes the item id to every InventoryDetailsPanel in the scene. Awake starts the slot
 * unhighlighted.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.UI;

public class InventorySlot : MonoBehaviour
{
    [Header("GameObject Links")]
    public TextMeshProUGUI m_CountText;
    public Image m_IconImage;
    public GameObject m_SelectionHighlight;
    public ColourSetter m_RarityColourSetter;

    private int m_ItemId;

    public int ItemId { get { return m_ItemId; } }

    public void Populate(int itemId, int itemCount)
    {
        // The id is stored even when it has no details, so selecting that slot later still passes
        // it to the details panels, which then clear themselves.
        m_ItemId = itemId;

        var itemDetails = GlobalConfig.Instance.GetItemDetails(itemId);
        if (itemDetails == null)
        {
            MakeEmpty();
            return;
        }

        // A negative count hides the count text; zero still shows "0".
        m_CountText.gameObject.SetActive(itemCount >= 0);
        m_IconImage.gameObject.SetActive(true);
        m_CountText.text = itemCount.ToString("N0");
        m_IconImage.sprite = itemDetails.Sprite;

        if (m_RarityColourSetter != null)
        {
            m_RarityColourSetter.SetColour(GlobalConfig.Instance.GetRaritySettings(itemDetails.Rarity).m_ColourName);
        }
    }

    public void UI_OnPressed()
    {
        var container = transform.parent;
        var slots = container.GetComponentsInChildren<InventorySlot>();
        foreach (var slot in slots)
        {
            slot.OnDeselected();
        }

        OnSelected();
        BrickWars.Analytics.Events.ui_interact_loot_screen.Submit(BrickWars.Analytics.Events.ui_interact_loot_screen.location.select_item);
    }

    public void OnDeselected()
    {
        if (m_SelectionHighlight != null)
        {
            m_SelectionHighlight.gameObject.SetActive(false);
        }
    }

    public void OnSelected()
    {
        // Id 0 never shows the highlight, but the details panels are still populated with it.
        if (m_SelectionHighlight != null && m_ItemId != 0)
        {
            m_SelectionHighlight.gameObject.SetActive(true);
        }

        var inventoryDetails = FindObjectsOfType<InventoryDetailsPanel>();
        foreach(var item in inventoryDetails)
        {
            item.Populate(m_ItemId);
        }
    }

    private void MakeEmpty()
    {
        m_CountText.gameObject.SetActive(false);
        m_IconImage.gameObject.SetActive(false);
    }

    void Awake()
    {
        // Before any Populate the id is 0, so the icon and count start hidden.
        if (m_ItemId == 0)
            MakeEmpty();
        
        OnDeselected();
    }
}
