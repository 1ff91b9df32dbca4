/*
 * Tutorial condition that holds when Popup is showing the chest slot numbered ChestSlot.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupForChestSlotCondition : TutorialCondition
{
    public ChestPopup Popup;
    public int ChestSlot;

    protected override bool IsSatisfied
    {
        get
        {
            return Popup.SlotIndex == ChestSlot;
        }
    }
}
