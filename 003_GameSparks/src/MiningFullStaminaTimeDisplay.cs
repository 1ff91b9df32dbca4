/*
 * Each frame, shows how long until the current stamina recharge interval completes and fills a
 * progress bar toward it. The value is server time minus the local user's last recharge time,
 * taken modulo the configured interval.
 */
using UnityEngine;
using TMPro;

public class MiningFullStaminaTimeDisplay : MonoBehaviour
{
	public TextMeshProUGUI m_DisplayText;
	public ProgressBar m_ProgressBar;
	
	BrickWarsUser m_User;
	
	private void Awake()
	{
		m_User = BrickWarsUser.GetLocalUser();
	}
	
	private void Update()
	{
		BrickWarsUser userData = BrickWarsUser.GetLocalUser();
		
		System.TimeSpan timeSinceLastStamina = Backend.ServerUTCDateTime - userData.MiningStaminaLastRechargedTime;		
		
		float maxStamina = GlobalConfig.Instance.m_GameTable.GameData.max_mining_stamina;
		float timeToRecharge = GlobalConfig.Instance.m_GameTable.GameData.mining_stamina_recharge_time;
		
		// An interval under one second would truncate to a zero divisor in the modulo below, so
		// placeholders are shown instead.
		if( timeToRecharge < 1.0f || maxStamina < 1.0f )
		{
			if( m_DisplayText != null )
			{
				m_DisplayText.text = "??H ??min";
			}
			if( m_ProgressBar != null )
			{
				m_ProgressBar.FillFraction = 0.0f;
			}
			return;
		}
		
		// For example, with a 600 s interval and 1450 s elapsed, the user is 250 s into the
		// interval, 350 s is shown and the bar is about 0.42 full.
		int elapsedTimeInWholeSeconds = (int)timeSinceLastStamina.TotalSeconds % (int)timeToRecharge;
		
		System.TimeSpan fullStamina = new System.TimeSpan( 0, 0, System.Math.Max( 0, (int)timeToRecharge - elapsedTimeInWholeSeconds ) );
		
		if( m_DisplayText != null )
		{
			m_DisplayText.text = TimeUtil.FormatRemainingTime( fullStamina );
		}

		if( m_ProgressBar != null )
		{
			float fillFraction = (float)fullStamina.TotalSeconds / timeToRecharge;
			m_ProgressBar.FillFraction = 1.0f - fillFraction;
		}
	}
}
