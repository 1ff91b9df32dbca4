/*
 * Drives a per-second countdown display from a list of TimeSetting entries. Awake finds the lowest
 * and highest configured seconds. Update floors the remaining game time and waits until it is at
 * or below the highest entry. On each new second it hides all entry objects, then activates and
 * configures the first entry for that second and plays its sound. Once time falls below the lowest
 * entry, the object deactivates itself.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using FixMath.NET;
using TMPro;

public class TimeCountdownBehaviour : MonoBehaviour 
{

	[Header("GameObject Links")]
	[Tooltip("Settings for each second")]
	public List<TimeSetting>	m_TimeSettings;

	private int					m_PrevTimeSeconds;
	private int					m_MaxTime;
	private int					m_MinTime;

	private void Awake()
	{
		// -99 makes the first second reached count as a change.
		m_PrevTimeSeconds = -99;
		m_MaxTime = int.MinValue;
		m_MinTime = int.MaxValue;

		foreach(var t in m_TimeSettings)
		{
			m_MaxTime = Mathf.Max(m_MaxTime, t.m_Time);
			m_MinTime = Mathf.Min(m_MinTime, t.m_Time);
		}
	}

	private void Update()
	{
		int seconds = (int)(Fix64.Floor(GameManager.s_Instance.m_Simulation.GetGameTimeRemaining()));

		if (seconds > m_MaxTime)
		{
			return;
		}

		seconds = Mathf.Min(seconds, m_MaxTime);

		if(seconds != m_PrevTimeSeconds)
		{
			m_PrevTimeSeconds = seconds;
			for (int i = 0, end = m_TimeSettings.Count; i < end; i++)
			{
				m_TimeSettings[i].m_Object.SetActive(false);
			}

			// A second with no entry, such as 4 when the entries cover 5 and 3, leaves every
			// object hidden.
			for (int i = 0, end = m_TimeSettings.Count; i < end; i++)
			{
				if (m_TimeSettings[i].m_Time == seconds)
				{
					m_TimeSettings[i].m_Object.SetActive(true);
					SetForTime(m_TimeSettings[i]);

					if(m_TimeSettings[i].m_Sound != null)
					{
						m_TimeSettings[i].m_Sound.Play(AudioManager.Instance, Vector3.zero);
					}

					break;
				}
			}
		}

		if(seconds < m_MinTime)
		{
			gameObject.SetActive(false);
		}
	}

	private void SetForTime(TimeSetting timeSetting)
	{
		DOTweenAnimation tween									= timeSetting.m_Object.GetComponentInChildren<DOTweenAnimation>();

		TextMeshProUGUI textObj									= timeSetting.m_Object.GetComponentInChildren<TextMeshProUGUI>();

		ColourSetter colourObj									= timeSetting.m_Object.GetComponentInChildren<ColourSetter>();

		if(tween)
		{
			tween.DORewind();
			tween.DOPlay();
		}

		if(textObj && timeSetting.m_Text.Length > 0)
		{
			textObj.text = timeSetting.m_Text;
		}

		if(colourObj)
		{
			colourObj.Colour = timeSetting.m_Colour;
		}
	}
}
