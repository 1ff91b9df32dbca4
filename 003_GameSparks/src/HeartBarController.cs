/*
 * Draws a player's hit points as a row of hearts worth two points each, for either the local or
 * the remote player. Start creates one heart per two starting points. Update rewrites every
 * heart's state only when hit points change, and shakes the bar when they drop.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeartBarController : MonoBehaviour 
{
	public HeartBarHeart m_HeartPrefab;

	public bool m_LocalPlayer = false;
	
	public Transform m_HeartsContainer;
	public DG.Tweening.DOTweenAnimation m_ShakeAnim;

	List<HeartBarHeart> m_Hearts;

	/// <summary>
	/// -1 differs from any non-negative hit-point count, so the first Update always draws the bar.
	/// </summary>
	int m_LastHealth = -1;
	
	void Start()
	{
		m_Hearts = new List<HeartBarHeart>();
		int maxHearts = GetMaxHearts();
		for(int i = 0; i < maxHearts; i++)
		{
			m_Hearts.Add(Instantiate(m_HeartPrefab, m_HeartsContainer));
		}
	}

	int GetMaxHearts()
	{
		// E.g. 20 starting hit points gives 10 hearts; an odd starting value gets one more heart
		// for its last point.
		return (GlobalConfig.Instance.GetGameConfig().StartingPlayerHitPoints + 1) / 2;
	}

	int GetHitPoints()
	{
		if(m_LocalPlayer)
		{
			return Player.GetLocalPlayer() != null ? Player.GetLocalPlayer().HitPoints : 0;
		}

		return Player.GetRemotePlayer() != null ? Player.GetRemotePlayer().HitPoints : 0;
	}
	
	void Update()
	{
		int hitPoints = GetHitPoints();
		if(hitPoints == m_LastHealth)
			return;

		// E.g. 7 points gives 3 full hearts, a half heart at index 3, and every heart after that
		// empty.
		int fullHearts = Mathf.FloorToInt(hitPoints / 2.0f);
		bool halfHeart = (hitPoints & 1) != 0;

		int heartIndex = 0;
		int maxHearts = GetMaxHearts();
		for(; heartIndex < fullHearts; heartIndex++)
		{
			m_Hearts[heartIndex].State = HeartBarHeart.HeartState.Full;
		}

		if(halfHeart)
		{
			m_Hearts[heartIndex].State = HeartBarHeart.HeartState.HalfFull;
			heartIndex++;
		}

		for(; heartIndex < maxHearts; heartIndex++)
		{
			m_Hearts[heartIndex].State = HeartBarHeart.HeartState.Empty;
		}

		if(hitPoints < m_LastHealth)
		{
			m_ShakeAnim.DORestart();
			m_ShakeAnim.DOPlay();
		}

		m_LastHealth = hitPoints;

	}
}
