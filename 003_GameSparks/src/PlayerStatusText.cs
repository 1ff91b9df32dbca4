/*
 * Plays a one-shot effect when either side takes the lead in hit points, comparing both players
 * every frame. An effect fires only on the frame a side newly leads. A tie clears both flags, so a
 * side that leads again after a tie plays its effect again.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.Events;

[AddComponentMenu("UI Components/Player Status Text")]
public class PlayerStatusText : MonoBehaviour
{
	public GameObject	m_PlayerInLeadObject;
	public GameObject	m_EnemyInLeadObject;

	public bool			m_PlayerWasInLead;
	public bool			m_EnemyWasInLead;

	void Update()
	{
		if(Player.GetLocalPlayer() == null || Player.GetRemotePlayer() == null)
		{
			return;
		}

		int localPlayerHP = Player.GetLocalPlayer().HitPoints;
		int remotePlayerHP = Player.GetRemotePlayer().HitPoints;

		// A value of -1 for either player skips the frame and leaves the lead flags as they were.
		if(localPlayerHP == -1 || remotePlayerHP == -1)
		{
			return;
		}

		bool playerLeadingNow = localPlayerHP > remotePlayerHP;
		bool enemyLeadingNow = remotePlayerHP > localPlayerHP;

		if(playerLeadingNow && !m_PlayerWasInLead)
		{
			PlayEffect(m_PlayerInLeadObject);
		}

		if (enemyLeadingNow && !m_EnemyWasInLead)
		{
			PlayEffect(m_EnemyInLeadObject);
		}

		m_PlayerWasInLead = playerLeadingNow;
		m_EnemyWasInLead = enemyLeadingNow;
	}

	private void PlayEffect(GameObject onObject)
	{
		onObject.SetActive(true);
		DG.Tweening.DOTweenAnimation tween = onObject.GetComponent<DG.Tweening.DOTweenAnimation>();

		if (tween)
		{
			tween.DORestart(false);
			tween.DOPlay();
		}
	}
}
