/*
 * Tutorial condition that holds while the local user's chest in slot ChestSlot is in the Unlocking
 * state; the user is fetched on first use and cached.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestUnlockingCondition : TutorialCondition
{
    public int ChestSlot;

    private BrickWarsUser m_user;

    protected override bool IsSatisfied
    {
        get
        {
            if (m_user == null)
            {
                m_user = BrickWarsUser.GetLocalUser();
            }
            return m_user.GetChestSlotState(ChestSlot) == BrickWarsUser.ChestSlotState.Unlocking;
        }
    }
}
