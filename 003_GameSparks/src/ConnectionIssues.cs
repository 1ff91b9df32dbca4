/*
 * Shows a connection-problem overlay while in the game state when no simulation turn has arrived
 * for over two seconds, and hides it otherwise. Update decides this each frame, and Show tracks
 * the change: when the overlay appears, its DOTween animations restart and a timer resets, and the
 * quit button appears after five seconds shown.
 */
using UnityEngine;
using DG.Tweening;

public class ConnectionIssues : MonoBehaviour
{
	public	GameObject	m_ConnectionIssuesObject;
	public	BasicButton	m_QuitButton;

	bool	m_WasShowing;
	float	m_ShowingTime;

	private void Update()
	{
		if (m_ConnectionIssuesObject == null)
		{
			return;
		}

		Player localPlayer = Player.GetLocalPlayer();
		GameManager gameManager = GameManager.s_Instance;

		// Without a player, manager, simulation or connection manager, the overlay is hidden and
		// no turn timing is read.
		if ( localPlayer == null 
			|| gameManager == null 
			|| gameManager.m_Simulation == null 
			|| ConnectionManager.Instance == null )
		{
			Show(false);
			return;
		}

		float	timeSinceTurnReceived = GameManager.s_Instance.m_Simulation.TimeSinceTurnRecieved;

		bool	inGame = GameManager.s_Instance.CurrentGamestate == GameManager.GameState.GAME;

		if (!inGame)
		{
			Show(false);
			return;
		}

		if (gameManager.m_NetworkErrorScreen != null && gameManager.m_NetworkErrorScreen.activeSelf)
		{
			Show(false);
			return;
		}

		// For example, 2.5 seconds since the last turn shows the overlay, while exactly 2.0 does
		// not.
		bool	show = timeSinceTurnReceived > 2.0f;

		Show(show);
	}

	private void Show(bool show)
	{
		m_ConnectionIssuesObject.SetActive(show);

		// This runs only when the overlay goes from hidden to shown, so the tweens are not
		// restarted every frame.
		if (show && !m_WasShowing)
		{
			DOTweenAnimation[] tweens = m_ConnectionIssuesObject.GetComponents<DOTweenAnimation>();

			foreach (DOTweenAnimation t in tweens)
			{
				t.DORewind();
				t.DOPlay();
			}

			m_ShowingTime = 0.0f;
		}

		if (show)
		{
			m_ShowingTime += Time.deltaTime;

			m_QuitButton.gameObject.SetActive(m_ShowingTime > 5.0f);
		}

		m_WasShowing = show;
	}

	public void UI_QuitGame()
	{
		GameManager gameManager = GameManager.s_Instance;
		if (gameManager != null)
		{
			gameManager.ExitGame();
		}
	}

}
