/*
 * Builds a scrolling grid of inventory slots from an ItemSet. Items are sorted by rarity and
 * written into reused or newly instantiated slot prefabs. Slots for items no longer in the set are
 * destroyed, as is any child without an InventorySlot, and empty-slot prefabs then pad the grid.
 * Each child's InventorySlot is the only record of what a slot holds, so the content root's
 * children are the whole state kept between calls.
 */
using System;
using UnityEngine;

public class ItemDisplayComponent : MonoBehaviour
{
    [Header("GameObject Links")]
    [Tooltip("Item Slots will be added to this component")]
    public GameObject m_ContentRoot;

    [Tooltip("Slot Prefab")]
    public GameObject m_SlotPrefab;
    [Tooltip("Empty Slot Prefab")]
    public GameObject m_EmptySlotPrefab;

    public UnityEngine.UI.ScrollRect m_ScrollRect;


    /// <summary>
    /// Does nothing unless the content root and both prefabs are set. The sort reorders the
    /// caller's list in place.
    /// </summary>
    public void PopulateUI(ItemSet items)
    {
        if (m_ContentRoot == null)
            return;

        if (m_SlotPrefab == null)
            return;

        if (m_EmptySlotPrefab == null)
            return;

        // sort items by rarity
        items.m_Items.Sort((a, b) =>
        {
            ItemDetails ad = GlobalConfig.Instance.GetItemDetails(a.m_ItemId);
            ItemDetails bd = GlobalConfig.Instance.GetItemDetails(b.m_ItemId);
            // Items whose details are missing sort after those that have them, because false
            // compares before true; otherwise lower Rarity comes first.
            if (ad == null || bd == null)
                return (ad == null).CompareTo(bd == null);
            return ad.Rarity.CompareTo(bd.Rarity);
        });

        foreach (var item in items.m_Items)
        { 
            bool updated = false;

            int childCount = m_ContentRoot.transform.childCount;

            for(int i = 0; i < childCount; i++)
            {
                Transform childTransform = m_ContentRoot.transform.GetChild(i);
                var slot = childTransform.GetComponentInChildren<InventorySlot>();

                if (slot != null)
                {
                    // Reuses the first child already showing this item, or else the first one
                    // whose ItemId is 0; a new slot is made only when neither exists.
                    if (slot.ItemId == item.m_ItemId || slot.ItemId == 0)
                    {
                        slot.Populate(item.m_ItemId, item.m_ItemCount);
                        updated = true;
                        break;
                    }
                }
            }

            if(!updated)
            {
                var newInstance = Instantiate(m_SlotPrefab, m_ContentRoot.transform);
                var newInvSlot = newInstance.GetComponentInChildren<InventorySlot>();

                if(newInvSlot == null)
                {
                    Debug.LogWarning("SlotPrefab in InventoryDisplay does not have an InventorySlot component");
                    // Leaves the method here, so the cleanup and padding below are not run for
                    // this call.
                    return;
                }

                newInvSlot.Populate(item.m_ItemId, item.m_ItemCount);
            }
        }

        // remove old slots
        {
            int childCount = m_ContentRoot.transform.childCount;

            for (int i = 0; i < childCount; i++)
            {
                Transform childTransform = m_ContentRoot.transform.GetChild(i);
                var slot = childTransform.GetComponentInChildren<InventorySlot>();

                if (slot == null)
                    continue;

                // Destroy is deferred to the end of the frame, so childCount and the child indices
                // stay valid while this loop runs.
                if (items.Contains(slot.ItemId) == false)
                {
                    Destroy(childTransform.gameObject);
                }
            }

            // remove empty gameobjects.
            childCount = m_ContentRoot.transform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                GameObject slotObj = m_ContentRoot.transform.GetChild(i).gameObject;
                var slot = slotObj.GetComponentInChildren<InventorySlot>();

                if(slot == null)
                {
                    // Catches children with no InventorySlot, such as empty-slot prefabs from an
                    // earlier call, before new padding is added.
                    Destroy(slotObj);
                }
            }

            // check if we need to fill empty slot prefabs

            {
                int itemCount = items.m_Items.Count;
                const int width = 4;

                // Pads to the next whole row of four past the item count, with at least 16 slots:
                // 5 items give 16 total and 11 empty, 16 items give 20 and 4 empty, and 17 give 20
                // and 3.
                int columns = itemCount / width;
                int totalSlots = (columns+1) * width;
                totalSlots = Mathf.Max(totalSlots, 16);

                int emptySlots = totalSlots - itemCount;

                if (m_EmptySlotPrefab != null)
                {
                    for (int i = 0; i < emptySlots; i++)
                    {
                        Instantiate(m_EmptySlotPrefab, m_ContentRoot.transform);
                    }
                }

                if (m_ScrollRect != null)
                {
                    // Scrolls the list back to the top after repopulating.
                    m_ScrollRect.verticalNormalizedPosition = 1;
                }
            }

        }
    }
}
