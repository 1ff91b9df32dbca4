/*
 * Displays one player's hit points as text and as a bar. Each frame it picks the local or remote
 * player and scales the bar along the chosen axis by the share of starting hit points left. It
 * blends the bar's colour from empty to full, pulses it at three hit points or below, and rewrites
 * the text only when the value changes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class ScoreIndicator : MonoBehaviour 
{
	public enum FillAxis 
	{
		Axis_X,
		Axis_Y
	}
	public int						m_PlayerIndex;
	public bool						m_LocalPlayer					= true;
	public Text						m_ScoreTextUnity;
	public TextMeshProUGUI			m_ScoreTextTMPro;

	public Image					m_ScoreBar;
	public Color               		m_FullColor;
	public Color               		m_EmptyColor;

	public List<DOTweenAnimation>   m_OnScoreChangeTweens			= new List<DOTweenAnimation>();
	public FillAxis					m_FillAxis						= FillAxis.Axis_Y;

	private float					m_PulseTimer;
	private int						m_PrevScore;

	public void SetText(string text)
	{
		if(m_ScoreTextUnity != null)
		{
			m_ScoreTextUnity.text = text;
		}

		if( m_ScoreTextTMPro != null)
		{
			m_ScoreTextTMPro.text = text;
		}
	}

	void Start() 
	{
		// Set UI to zero at first load
		SetText("0");
		m_PrevScore = 0;
		UpdateDisplayedScore();
	}
      
	void Update () 
	{
		UpdateDisplayedScore();
	}

	public void UpdateDisplayedScore()
	{
		int score = 0;
		Player player = null;

		if(m_LocalPlayer)
		{
			player = Player.GetLocalPlayer();
		}
		else
		{
			player = Player.GetRemotePlayer();
		}

		if(player == null)
		{
			return;
		}

		score = player.HitPoints;

		if(m_ScoreBar)
		{
			// Without a GameManager the start value falls back to 10; for example, 4 of 10 gives
			// 0.4, and the result is clamped to 0..1.
			int startHitPoints = GameManager.s_Instance == null ? 10 : GameManager.s_Instance.StartingPlayerHitPoints;
			float amt = Mathf.Clamp01( (float) score / (float) startHitPoints );

			switch(m_FillAxis)
			{
				case FillAxis.Axis_X:
					// This allows us to use the score count to control the size of the fill bar
					m_ScoreBar.rectTransform.localScale = new Vector3(amt, 1, 1);
					break;
				case FillAxis.Axis_Y:
					m_ScoreBar.rectTransform.localScale = new Vector3(1, amt, 1);
					break;
			}

			m_ScoreBar.color = Color.Lerp( m_EmptyColor, m_FullColor, amt);
            

			if(score <= 3)
			{
				// The timer advances 10 radians per second, and the sine is mapped to 0..1, so
				// brightness swings between 50% and 100% while alpha stays 1.
				m_PulseTimer += Time.deltaTime * 10.0f;

				Color	col = m_ScoreBar.color;

				float	mag = Mathf.Sin(m_PulseTimer);
				mag = (mag + 1.0f) * 0.5f;

				col *= 0.5f + mag * 0.5f;
				col.a = 1.0f;

				m_ScoreBar.color = col;
			}
		}

		if(m_PrevScore == score)
		{
			return;
		}

		SetText( score.ToString() );

		m_PrevScore = score;
	}
}
