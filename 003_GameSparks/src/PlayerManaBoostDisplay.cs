/*
 * Hides its text at start, then checks each frame until a local player exists, subscribes once to
 * that player's mana boost changes and disables its own updates.
 */
using UnityEngine;
using FixMath.NET;
using TMPro;

public class PlayerManaBoostDisplay : MonoBehaviour
{
    public TextMeshProUGUI m_Text;

    void Start()
    {
        m_Text.enabled = false;
    }

    void Update()
    {
        Player localPlayer = Player.GetLocalPlayer();
        if (localPlayer != null)
        {
            localPlayer.OnManaBoostMultiplierChanged += OnManaBoostChanged;
            enabled = false;
        }
    }

    void OnManaBoostChanged(Fix64 prevValue, Fix64 newValue)
    {
        m_Text.enabled = newValue > Fix64.Zero;
        if(m_Text != null)
        {
            // A value of 25 shows "+25%"; the cast drops any fraction.
            m_Text.text = string.Format("+{0}%", (int) newValue);
        }
        
    }
}
