/*
 * A pooled pickaxe effect for one mining cell. BeginDigging places it and arms its state. Update
 * then plays a hit sound for the cell's content every 0.6 seconds, and FinishDigging marks the dig
 * as resolved. Once the dig is resolved and the minimum show time has run out, Update plays the
 * matching break sound, passes the stored reward to the completion callback and recycles the
 * object.
 */
using UnityEngine;
using SimpleUI;
using TMPro;
using System;

public class DiggingPick : PooledObject
{
	[Tooltip("Minimum amount of time the pickaxe will show for")]
	public  float m_MinShowTime;
	/// <summary>
	/// Counts down to the next hit sound. BeginDigging sets it to 0, so the first hit plays on the
	/// first Update.
	/// </summary>
	public float m_TempSoundTimer = 0.0f;
	
	[Header("Sounds")]
	public ISound m_DirtHit;
	public ISound m_DirtBreak;
	public ISound m_CoinHit;
	public ISound m_CoinBreak;
	public ISound m_GemHit;
	public ISound m_GemBreak;
	
	private MiningMap.CellContentType m_CellContent;
	private bool m_IsFinished;
	private float m_ShowTimeRemaining;
	private Action<PlayerRewardUpdate> m_OnAnimationComplete;
	private PlayerRewardUpdate m_PendingReward;
	
	public void BeginDigging( Vector3 position, MiningMap.CellContentType cellContent, Action<PlayerRewardUpdate> onAnimationComplete )
	{
		transform.position = position;
		
		m_CellContent = cellContent;
		m_IsFinished = false;
		m_ShowTimeRemaining = m_MinShowTime;
		m_OnAnimationComplete = onAnimationComplete;
		
		m_TempSoundTimer = 0.0f;
	}
	
	private void Update()
	{
		// Play hit sounds
		m_ShowTimeRemaining -= Time.deltaTime;
		m_TempSoundTimer -= Time.deltaTime;
		if (m_TempSoundTimer <= 0.0f)
		{
			switch( m_CellContent )
			{
			case MiningMap.CellContentType.Dirt:
				if( m_DirtHit != null )
				{
					m_DirtHit.Play(AudioManager.Instance, this.transform.position );
				}
				break;
				
			case MiningMap.CellContentType.Gold:
				if( m_CoinHit != null )
				{
					m_CoinHit.Play(AudioManager.Instance, this.transform.position);
				}
				break;
				
			case MiningMap.CellContentType.Gems:
				if( m_GemHit != null )
				{
					m_GemHit.Play(AudioManager.Instance, this.transform.position);
				}
				break;
			}
			
			// Stone, Ground and other contents play no hit sound, but they still wait the same 0.6
			// seconds.
			m_TempSoundTimer = 0.6f;
		}
		
		if( m_IsFinished && m_ShowTimeRemaining <= 0.0f )
		{
			// Play breaking sound
			switch( m_CellContent )
			{
			case MiningMap.CellContentType.Dirt:
				if( m_DirtBreak != null )
				{
					m_DirtBreak.Play(AudioManager.Instance, this.transform.position);
				}
				break;
				
			case MiningMap.CellContentType.Gold:
				if( m_CoinBreak != null )
				{
					m_CoinBreak.Play(AudioManager.Instance, this.transform.position);
				}
				break;
				
			case MiningMap.CellContentType.Gems:
				if( m_GemBreak != null )
				{
					m_GemBreak.Play(AudioManager.Instance, this.transform.position);
				}
				break;
			}
			
			
			if( m_OnAnimationComplete != null )
			{
				m_OnAnimationComplete(m_PendingReward);
			}
			
			Recycle();
		}
	}

	public void FinishDigging( bool success, PlayerRewardUpdate reward )
	{
		// A failed dig drops the remaining show time, so the pick ends on the next Update. A
		// successful dig waits that time out: with a MinShowTime of 1.5 and a result after 0.4 s,
		// the pick stays about 1.1 s longer.
		if( !success )
		{
			m_ShowTimeRemaining = 0.0f;
		}

		m_PendingReward = reward;
		m_IsFinished = true;
	}
}
