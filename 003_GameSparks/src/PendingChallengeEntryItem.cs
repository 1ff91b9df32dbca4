/*
 * One entry for an incoming challenge, showing the challenger's name and friend icon. Accept and
 * decline forward the stored challenge to ChallengeManager. A flag lets only the first of those
 * taps through until Init is called again.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PendingChallengeEntryItem : MonoBehaviour
{
    public TextMeshProUGUI m_UserNameText;
    public Image m_UserAvatar;

    /// <summary>
    /// Public so the list controller can find an entry by challenge instance id.
    /// </summary>
    public string m_ChallengeId;

    private bool m_IsActioned;
    private ChallengeManager.Challenge m_Challenge;

    public void Init(ChallengeManager.Challenge challenge)
    {
        m_UserNameText.text = challenge.m_IssuedByDisplayName;
        m_UserAvatar.sprite = FriendsList.Instance.GetFriendIcon(challenge.m_IssuedByPlayerId);
        m_ChallengeId = challenge.m_ChallengeInstanceId;

        m_Challenge = challenge;

        m_IsActioned = false;
    }

    // Button Events
    public void UI_AcceptChallenge()
    {
        // Repeated taps, or a decline after an accept, are ignored once either button has acted.
        if (m_IsActioned)
        {
            return;
        }

        m_IsActioned = true;

        SocialScreenController socialScreenController = FindObjectOfType<SocialScreenController>();
        // The joining popup is shown only when a SocialScreenController is active and has one
        // assigned; the accept call is made either way.
        if (socialScreenController && socialScreenController.m_JoiningChallengePopup)
        {
            socialScreenController.m_JoiningChallengePopup.ShowPopup();
        }

        ChallengeManager.Instance.AcceptChallenge(m_Challenge);
    }

    public void UI_DeclineChallenge()
    {
        if (m_IsActioned)
        {
            return;
        }

        m_IsActioned = true;

        ChallengeManager.Instance.DeclineChallenge(m_Challenge);
    }
}
