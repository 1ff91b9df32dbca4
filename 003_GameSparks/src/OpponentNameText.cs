/*
 * Keeps the attached TextMeshPro text equal to the remote player's name. It looks up the remote
 * player each frame until one exists and writes the text only when it differs.
 */
using UnityEngine;
using TMPro;

[RequireComponent( typeof(TextMeshProUGUI ))]
public class OpponentNameText : MonoBehaviour
{
	TextMeshProUGUI m_Text;
	Player m_RemotePlayer;

	private void Awake()
	{
		m_Text = GetComponent<TextMeshProUGUI>();
		m_RemotePlayer = Player.GetRemotePlayer();
	}

	private void Update()
	{
		if(m_RemotePlayer == null)
		{
			m_RemotePlayer = Player.GetRemotePlayer();
		}

		if (m_Text != null && m_RemotePlayer != null && m_Text.text != m_RemotePlayer.PlayerName)
		{
			m_Text.text = m_RemotePlayer.PlayerName;
		}
	}

	private void OnDestroy()
	{
	}

	private void OnNameChanged(string newName)
	{
	}
}
