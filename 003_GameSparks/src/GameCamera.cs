using UnityEngine;

/// <summary>
/// The match camera. The scene places it for player 0, who plays from the bottom of the board;
/// SetPlayer turns it half a turn about the board's vertical axis for player 1, so each player
/// looks up the board from their own side (the view Block.Start and
/// UnitBehaviour.SetRotationForPlayerId turn their models to face).
/// </summary>
public class GameCamera : MonoBehaviour
{
	// The placement the scene gave the camera, kept so repeated calls never stack turns.
	Vector3 m_ScenePosition;
	Quaternion m_SceneRotation;
	bool m_HasScenePlacement;

	public void SetPlayer(int playerId)
	{
		if (!m_HasScenePlacement)
		{
			m_ScenePosition = transform.position;
			m_SceneRotation = transform.rotation;
			m_HasScenePlacement = true;
		}

		// The cells are laid out around the board's origin, so the turn is about the vertical
		// line through it.
		Vector3 pivot = GameBoard.s_Instance != null ? GameBoard.s_Instance.transform.position : Vector3.zero;
		Quaternion turn = Quaternion.Euler(0.0f, playerId == Player.PlayerTop ? 180.0f : 0.0f, 0.0f);

		transform.position = pivot + turn * (m_ScenePosition - pivot);
		transform.rotation = turn * m_SceneRotation;
	}
}
