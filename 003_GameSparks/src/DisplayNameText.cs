/*
 * Keeps a text field showing the local user's display name, filled at Start and again on each
 * OnDetailsChanged from that user. The user is cached so that OnDestroy unsubscribes from the same
 * instance; with no local user at Start it never subscribes.
 */
using UnityEngine;
using TMPro;

public class DisplayNameText : MonoBehaviour
{
    public TextMeshProUGUI NameText;

    BrickWarsUser m_user = null;

    void Start()
    {
        m_user = BrickWarsUser.GetLocalUser();
        if (m_user == null)
            return;

        OnDetailsChanged(m_user);
        m_user.OnDetailsChanged += OnDetailsChanged;
    }
    
    void OnDestroy()
    {
        if (m_user != null)
        {
            m_user.OnDetailsChanged -= OnDetailsChanged;
        }
    }

    private void OnDetailsChanged(BrickWarsUser user)
    {
        NameText.text = user.DisplayName;
    }
}
