/*
 * Shows an upgraded card: it opens the attached popup if there is one, plays the upgrade sound if
 * one is set, and fills the card visual when both the visual and the card exist.
 */
using UnityEngine;

public class CardUpradedPopup : MonoBehaviour
{
 
    public CardVisuals m_CardVisual;
    public ISound m_UpgradeSound;

    public void Show(Deck.Card upgradedCard)
    {
        var popup = GetComponent<PopupBase>();
        if(popup != null)
        {
            popup.ShowPopup();
        }

        if(m_UpgradeSound != null) m_UpgradeSound.Play(AudioManager.Instance, Vector3.zero);

        if(m_CardVisual != null && upgradedCard != null)
        {   
            m_CardVisual.Populate(upgradedCard, false);
        }
    }
}
