/*
 * Tutorial condition that holds when the local user can afford to upgrade the card with CardId at
 * the level they currently own it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanLevelUpCardCondition : TutorialCondition
{
    public int CardId;

    private BrickWarsUser m_user;

    protected override bool IsSatisfied
    {
        get
        {
            if (m_user == null)
            {
                m_user = BrickWarsUser.GetLocalUser();
            }
            CardDetails cardDetails = GlobalConfig.Instance.GetCardDetails(CardId);
            int cardLevel = m_user.GetCardLevel(CardId);
            // A temporary card built from config details and the user's level, used only to ask
            // the affordability check.
            Deck.Card card = new Deck.Card(null, cardDetails, cardLevel);
            return m_user.CanAffordCardUpgrade(card);
        }
    }
}
