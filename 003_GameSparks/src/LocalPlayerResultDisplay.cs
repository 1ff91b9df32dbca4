/*
 * Each time it is enabled, sets the attached Image to the winner, loser or draw sprite by
 * comparing the leading player ID with the local player's ID; a lead value of -1 selects the draw
 * sprite.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(Image))]
public class LocalPlayerResultDisplay : MonoBehaviour 
{
    public Sprite m_WinnerImage;
    public Sprite m_LoserImage;
    public Sprite m_DrawImage;
    Image         m_TargetImage;

    private void Awake()
    {
        m_TargetImage = GetComponent<Image>();
    }

    private void OnEnable()
    {
        int winNumber = GameManager.s_Instance.GetPlayerInLead();
        int localPlayerId = Player.GetLocalPlayer().PlayerID;

        if (winNumber == -1)
        {
            m_TargetImage.sprite = m_DrawImage;
        }
        else if (localPlayerId == winNumber)
        {
            m_TargetImage.sprite = m_WinnerImage;
        }
        else
        {
            m_TargetImage.sprite = m_LoserImage;
        }
    }
}
