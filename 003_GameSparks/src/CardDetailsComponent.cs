/*
 * Carries an object's card and player id, with shortcuts to the card's level and id.
 */
using UnityEngine;

public class CardDetailsComponent : MonoBehaviour
{
    [HideInInspector]
    public int m_PlayerId;
    public Deck.Card m_Card;

    public int CardLevel
    {
        get { return m_Card.Level; }
    }

    public int CardId
    {
        get { return m_Card.Details.Id; }
    }
}
