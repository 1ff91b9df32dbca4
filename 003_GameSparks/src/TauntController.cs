/*
 * Drives the taunt picker UI and shows taunts for both players. UI_ShowButtons and UI_HideButtons
 * play the DOTween "AnimIn" and "AnimOut" tweens on the button panel. The m_Closing flag lets
 * Update deactivate the panel once the out tween stops. UI_SendTaunt shows the chosen taunt
 * locally at once and queues a Taunt UserCommand into the simulation, while OnOpponentTaunt shows
 * a received index on the opponent display.
 */
using System;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Controls ui and player Taunts
/// </summary>
public class TauntController : MonoBehaviour
{
    /// <summary>
    /// The struct is serializable so m_Taunts can be edited in the inspector. Only an index into
    /// that array travels in user commands.
    /// </summary>
    [System.Serializable]
    public struct Taunt
    {
        public string       m_Text;
        public Sprite       m_Sprite;
        public Color        m_FillColour;
    }
    public TauntDisplay     m_LocalDisplay;
    public TauntDisplay     m_OpponentDisplay;
    public GameObject       m_ButtonsContainer;
    public GameObject       m_CloseButton;
    public Taunt[]          m_Taunts;

    private bool            m_ShowingButtons;
    private bool            m_Closing;

    void Awake()
    {
        m_Closing = false;
        m_ShowingButtons = false;
        m_ButtonsContainer.SetActive(false);
    }

    public void UI_ShowButtons()
    {
        // Repeat calls while the panel is open do nothing, so the tween is not restarted.
        if (m_ShowingButtons)
            return;

        m_CloseButton.SetActive(true);

        // Clearing m_Closing stops Update from deactivating a panel that is reopened during its
        // out animation.
        m_Closing = false;
        m_ShowingButtons = true;
        if (m_ButtonsContainer != null)
        {
            m_ButtonsContainer.SetActive(true);
            // Restart rewinds the tween with this id to its start before Play runs it.
            DOTween.Restart(m_ButtonsContainer, "AnimIn");
            DOTween.Play(m_ButtonsContainer, "AnimIn");
        }
    }

    public void UI_HideButtons()
    {
        if (!m_ShowingButtons)
            return;

        m_CloseButton.SetActive(false);

        m_Closing = true;  // In update we wait for the animation to end

        m_ShowingButtons = false;
        if (m_ButtonsContainer != null)
        {
            DOTween.Restart(m_ButtonsContainer, "AnimOut");
            DOTween.Play(m_ButtonsContainer, "AnimOut");
        }
    }

    void Update()
    {
        // m_Closing stays set after the panel is hidden, so this check repeats every frame until
        // UI_ShowButtons clears it.
        if (m_Closing && !DOTween.IsTweening(m_ButtonsContainer))
        {
            m_ButtonsContainer.SetActive(false);
        }
    }

    public void UI_SendTaunt(int index)
    {
        // An out-of-range index is ignored, so no command is queued and the panel stays open.
        if (index < 0 || index >= m_Taunts.Length)
            return;

        // Display locally, don't wait for simulation
        if (m_LocalDisplay != null)
        {
            var taunt = m_Taunts[index];
            m_LocalDisplay.ShowTaunt(taunt.m_Text, taunt.m_Sprite, taunt.m_FillColour);
        }

        UserCommand userCommand = new UserCommand
        {
            m_Type = UserCommand.Type.Taunt
            , m_TauntIndex = index
            , m_PlayerId = GameManager.s_LocalPlayerID
        };
        // The command carries only the taunt index and the local player id.
        GameManager.s_Instance.m_Simulation.AddUserCommand(userCommand);

        UI_HideButtons();
    }

    public void OnOpponentTaunt(int index)
    {
        if (index < 0 || index >= m_Taunts.Length)
            return;

        if (m_OpponentDisplay != null)
        {
            var taunt = m_Taunts[index];
            m_OpponentDisplay.ShowTaunt(taunt.m_Text, taunt.m_Sprite, taunt.m_FillColour);
        }
    }
}
