/*
 * Shows a seconds countdown while the player's FormationTimer is above zero and clears the text
 * otherwise. Init picks the player and the TextMeshPro component, turns the text 180 degrees for
 * the top player and starts enabled only while the player cannot yet place.
 */
using UnityEngine;

using TMPro;
using FixMath.NET;

/// <summary>
/// Shows a timer above the block placement indicator, showing the seconds remaining until you can place blocks again
/// </summary>
public class BlockTimeToCastIndicator : MonoBehaviour
{
    private Player m_Player;
    private TextMeshPro m_TextComponent;
    private bool m_CouldAfford;
    private bool m_Enabled;

    public bool CanAfford
    {
        get
        {
            // With no player, placement is treated as always allowed.
            if (m_Player == null)
                return true;

            return m_Player.FormationTimer <= Fix64.Zero;
        }
    }

    public void Init(Player player)
    {
        m_Player = player;
        m_TextComponent = GetComponent<TextMeshPro>();

        if (GameManager.s_LocalPlayerID == Player.PlayerTop)
        {
            transform.rotation = Quaternion.Euler(0, 180, 0);
        }
        else
        {
            transform.rotation = Quaternion.Euler(0, 0, 0);
        }

        m_Enabled = !CanAfford;
        if (!m_Enabled)
        {
            m_TextComponent.text = string.Empty;
        }
    }

    private void Update()
    {
        if (!m_Enabled)
        {
            if (m_TextComponent)
            {
                m_TextComponent.text = string.Empty;
            }

            return;
        }

        // It switches off only after CanAfford has held on two frames in a row, which
        // m_CouldAfford tracks from the previous frame.
        if (CanAfford && m_CouldAfford)
        {
            m_Enabled = false;
            m_TextComponent.text = string.Empty;
        }

        m_CouldAfford = CanAfford;

        // This line still runs on the frame the text was cleared, so the text blanks on the next
        // frame. A FormationTimerInt of 2 shows "3sec".
        m_TextComponent.text = (m_Player.FormationTimerInt + 1) + "sec";
    }
}
