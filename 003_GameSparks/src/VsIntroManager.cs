/*
 * Each frame copies the remote player's avatar and the local player's name and avatar onto the
 * intro screen, assigning only values that differ. m_OpponentNameText is not written here.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;

public class VsIntroManager : MonoBehaviour
{
    public TextMeshProUGUI m_OpponentNameText;
	public TextMeshProUGUI m_LocalPlayerNameText;

	public AvatarImage m_PlayerAvatar;
	public AvatarImage m_OpponentAvatar;

    void Update()
    {
		if(Player.GetRemotePlayer() != null && m_OpponentAvatar.AvatarId != Player.GetRemotePlayer().PlayerAvatarId)
		{
			m_OpponentAvatar.AvatarId = Player.GetRemotePlayer().PlayerAvatarId;
		}


		Player localPlayer = Player.GetLocalPlayer();

		if(localPlayer != null)
		{
			if(m_LocalPlayerNameText.text != localPlayer.PlayerName)
			{
				m_LocalPlayerNameText.text = localPlayer.PlayerName;
			}
			if(m_PlayerAvatar.AvatarId != localPlayer.PlayerAvatarId)
			{
				m_PlayerAvatar.AvatarId = localPlayer.PlayerAvatarId;
			}
		}
    }
}
