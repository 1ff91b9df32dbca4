/*
 * Fills one leaderboard row. It shows the name, the rank with a trailing dot, and the score with
 * group separators, and it uses yellow backing for the local player or otherwise one of two
 * alternating colours.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LeaderboardEntry : MonoBehaviour {

	public TextMeshProUGUI m_NameText;
	public TextMeshProUGUI m_RankText;
	public TextMeshProUGUI m_ScoreText;
	public Image m_BackingImage;

	public Color m_LocalPlayerColour;
	public Color m_BackingColour1;
	public Color m_BackingColour2;

	// Use this for initialization
	public void Setup(string name, long rank, int score, bool isLocalPlayer, bool toggle)
	{
		m_NameText.text = name;
		m_RankText.text = rank.ToString() + ".";
		// "N0" adds group separators with no decimals, for example 12345 becomes "12,345" in an
		// English culture. Rank 7 shows as "7.".
		m_ScoreText.text = score.ToString("N0");
		if (isLocalPlayer)
		{
			m_BackingImage.color = Color.yellow;
		}
		else
		{
			m_BackingImage.color = (toggle ? m_BackingColour1 : m_BackingColour2);
		}
	}
	
}
