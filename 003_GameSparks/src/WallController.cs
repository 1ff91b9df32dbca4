/*
 * Shows a wall's damage stage based on the local or remote player's hit points and flashes it red
 * when they drop. Update polls the points each frame, SetForPoints swaps the visible stage, and
 * HurtFlash starts a timer that UpdateHurtFlash fades out.
 */
using UnityEngine;
using System;

public class WallController : MonoBehaviour {
	[Serializable]
	public class DamageState {
		[Serializable]
		public class ScoreRange {
			public int m_Min;
			public int m_Max;
		}
		public GameObject m_VisualObject;
		public ScoreRange m_ScoreRange;
	}
	public DamageState[] m_DamageStates;
	public bool m_LocalPlayer;

	private int m_PreviousPoints = 0;
	/// <summary>
	/// Returns -1 when no player is found, which Update never treats as a drop; negative hit points
	/// read as 0.
	/// </summary>
	private int CurrentPoints {
		get {
			Player player = null;
			if (m_LocalPlayer) {
				player = Player.GetLocalPlayer();
			}else {
				player = Player.GetRemotePlayer();
			}

			if (player == null)
				return -1;

			return Mathf.Max(0, player.HitPoints);
		}
	}
	void Start () {
		SetForPoints(10);
	}
	void Update () {
		int currentPoints = CurrentPoints;
		if(currentPoints != -1 && currentPoints < m_PreviousPoints) {
			m_PreviousPoints = currentPoints;
			SetForPoints(currentPoints);

			HurtFlash();
		}
		m_PreviousPoints = currentPoints;

		UpdateHurtFlash();
	}

	public int m_Show = 0;
	private void SetForPoints(int points) {
		m_Show = points;
		// Ranges are inclusive and each stage is judged on its own, so a gap hides every stage and
		// overlapping ranges show several.
		foreach (DamageState ds in m_DamageStates) {
			ds.m_VisualObject.SetActive(points >= ds.m_ScoreRange.m_Min && points <= ds.m_ScoreRange.m_Max);
		}
	}

	private float m_HurtFlashTimer;
	public void HurtFlash() {
		m_HurtFlashTimer = 0.25f;
	}
	private void UpdateHurtFlash() {
		if (m_HurtFlashTimer <= 0f)
			return;
		m_HurtFlashTimer -= Time.deltaTime;

		foreach(DamageState ds in m_DamageStates) {
			if (ds.m_VisualObject.activeSelf) {
				Renderer[] renderers = ds.m_VisualObject.GetComponentsInChildren<Renderer>();
				foreach(Renderer renderer in renderers) {
					// The blend factor falls from 1 to 0 over 0.25 s, fading from red to white;
					// with 0.125 s left it sits halfway. Reading renderer.material gives each
					// renderer its own material copy.
					renderer.material.color = Color.Lerp(Color.white, Color.red, m_HurtFlashTimer / 0.25f);

				}

			}
		}

	}

}
