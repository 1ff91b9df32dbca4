/*
 * Shows the remaining game time as minutes:seconds and flashes it between red and white below
 * m_FlashStartTime.
 */
using UnityEngine;
using UnityEngine.UI;
using FixMath.NET;
using TMPro;

public class TimeIndicator : MonoBehaviour 
{
    [Header("Configuration")]
    [Tooltip("This text will be populated with the remaining Game Time")]
    public TextMeshProUGUI  m_TimeText;
    [Tooltip("Time will start flashing red when below this (seconds)")]
    public int              m_FlashStartTime;

    private int             m_PrevFlashSecond;
    private bool            m_WasRed;

	private void Awake ()
	{
        m_PrevFlashSecond   = 0;
        m_WasRed            = false;
    }
	
    public void Update()
    {
        Player localPlayer = Player.GetLocalPlayer();
        if (localPlayer == null)
        {
            return;
        }

        if (m_TimeText == null)
        {
            return;
        }

        int secsRemaining = (int)(Fix64.Floor(GameManager.s_Instance.m_Simulation.GetGameTimeRemaining()));
        // The time is clamped between zero and the configured game length, so negative time is
        // never shown.
        secsRemaining = Mathf.Clamp(secsRemaining, 0, (int)GameManager.s_Instance.GameTime);

        int seconds = secsRemaining % 60;
        int minutes = secsRemaining / 60;
        // For example, 125 seconds shows "2:05" and 9 seconds shows "0:09".
        m_TimeText.text = string.Format("{0}:{1:00}", minutes, seconds);

        if(secsRemaining < m_FlashStartTime)
        {
            // The colour flips once each time the displayed second changes, so successive seconds
            // alternate between red and white. Above the threshold the colour returns to white,
            // but m_WasRed keeps its last value.
            if(seconds != m_PrevFlashSecond)
            {
                m_TimeText.color    = m_WasRed ? Color.red : Color.white;
                m_WasRed            = !m_WasRed;
                m_PrevFlashSecond   = seconds;
            }
        }
        else
        {
            m_TimeText.color = Color.white;
        }
    }
}
