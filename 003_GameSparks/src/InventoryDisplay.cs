/*
 * Builds the inventory grid from the local user's items, keeps only ids in the block range, and
 * hands the resulting set to the item display component. It builds once at Start and selects the
 * first slot found, so the details panel starts filled. Later inventory changes only set a dirty
 * flag and the next Update rebuilds, so several changes in one frame cause one rebuild.
 */
using UnityEngine;

[RequireComponent(typeof(ItemDisplayComponent))]
public class InventoryDisplay : MonoBehaviour
{
    private ItemDisplayComponent m_ItemDisplayComponent;
    private bool m_IsDirty = false;

    void Start()
    {        
        m_ItemDisplayComponent = GetComponent<ItemDisplayComponent>();
        PopulateUI();

        // Takes the first InventorySlot under the content root in hierarchy order.
        var uiController = m_ItemDisplayComponent.m_ContentRoot.GetComponentInChildren<InventorySlot>();
        if (uiController)
            uiController.OnSelected();

        var user = BrickWarsUser.GetLocalUser();
        user.OnInventoryChanged += OnInventoryChanged;
    }

    void OnInventoryChanged(BrickWarsUser user)
    {
        m_IsDirty = true;
    }

    void Update()
    {
        if(m_IsDirty)
            PopulateUI();
    }

    void PopulateUI()
    {
        BrickWarsUser localUser = BrickWarsUser.GetLocalUser();
        if (localUser == null)
            return;

        int[] itemIds = localUser.GetAllInventoryItems();

        var localItemSet = new ItemSet();

        foreach (var itemId in itemIds)
        {
            var itemData = localUser.GetInventoryItemById(itemId);
            if (itemData == null)
                continue;

            // FilterItem passes ids from 2000 up to but not including 2999; e.g. 2000 and 2998
            // pass, 3000 does not.
            if (!FilterItem(itemData.m_ItemId))
                continue;

            localItemSet.AddItem(itemData.m_ItemId, itemData.m_ItemCount);
        }

        m_ItemDisplayComponent.PopulateUI(localItemSet);
        m_IsDirty = false;
    }

    // filter items for display in inventory
    bool FilterItem(int itemId)
    {
        // return only blocks
        return ( (2000 <= itemId) && (itemId < 2999) );
    }
}
