/*
 * Tutorial condition that holds when the local user's chest slot ChestSlot holds the chest
 * ChestId; the user is looked up once and then cached.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestInSlotCondition : TutorialCondition
{
    public int ChestSlot;
    public int ChestId;

    private BrickWarsUser m_user;

    protected override bool IsSatisfied
    {
        get
        {
            if (m_user == null)
            {
                m_user = BrickWarsUser.GetLocalUser();
            }
            return m_user.GetChestIdInSlot(ChestSlot) == ChestId;
        }
    }
}
