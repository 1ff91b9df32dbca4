/*
 * Turns on one object that reflects a card's rarity or type, chosen by m_Mode. Each refresh runs
 * on Awake and whenever CardId is set. It first deactivates every object in both arrays, then
 * looks up the card's details and enables the single entry matching them, leaving all off for an
 * unknown card.
 */
using UnityEngine;

public class EnableByCardDetails : MonoBehaviour
{
    public int m_CardId;

    public enum Mode
    {
        Rarity,
        Type
    }

    public Mode m_Mode;

    public GameObject [] m_RarityObjects;
    public GameObject [] m_TypeObjects;

    public int CardId {
        get {
            return m_CardId;
        }
        set {
            m_CardId = value;
            RefreshUI();
        }
    }

    void Awake()
    {
        RefreshUI();
    }

    void RefreshUI()
    {
        foreach (var obj in m_RarityObjects)
            obj.SetActive(false);

        foreach (var obj in m_TypeObjects)
            obj.SetActive(false);

        CardDetails details = GlobalConfig.Instance.GetCardDetails(m_CardId);
        if (details == null)
            return;

        if (m_Mode == Mode.Rarity)
        {
            // Rarity is treated as 1-based: rarity 1 enables m_RarityObjects[0] and rarity 3
            // enables index 2; rarity 0 or a rarity past the array's end leaves all off.
            int rarityIndex = details.Rarity - 1;
            if (rarityIndex >= 0 && m_RarityObjects.Length > rarityIndex && m_RarityObjects[rarityIndex] != null)
                m_RarityObjects[rarityIndex].SetActive(true);
        }

        if (m_Mode == Mode.Type)
        {
            // Card type is used directly as the index, so type 0 enables the first object.
            if (m_TypeObjects.Length > details.CardType && m_TypeObjects[details.CardType] != null)
                m_TypeObjects[details.CardType].SetActive(true);
        }
    }
}
