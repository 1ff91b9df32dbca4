/*
 * Pairs a slot index with the card object it currently holds.
 */
using UnityEngine;

public class CardSlot : MonoBehaviour
{
    public int m_SlotIndex;
    AvailableCard m_CurrentCard;
    public AvailableCard CurrentCard
    {
        get;set;
    }
}
