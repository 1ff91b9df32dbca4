/*
 * Starts and cancels friend challenges and shares invites. ChallengeFriend shows the waiting popup
 * and stores the challenge that ChallengeManager returns, and CancelChallenge withdraws that
 * stored challenge. When ChallengeManager reports a declined challenge, the waiting popup is
 * swapped for the declined one. Enabling the screen refreshes the friends list.
 */
using UnityEngine;

public class SocialScreenController : MonoBehaviour
{
    public PopupBase m_WaitingForOpponentPopup;
    public PopupBase m_JoiningChallengePopup;
    public PopupBase m_ChallengeDeclinedPopup;
    public RemoveFriendConfirmPopup m_ConfirmPopup;

    private ChallengeManager.Challenge m_CurrentChallenge;

    private void Awake()
    {
        // Starting hidden lets isActiveAndEnabled in ChallengeFriend serve as the "already
        // waiting" check.
        m_WaitingForOpponentPopup.gameObject.SetActive(false);
        ChallengeManager.OnChallengeDeclined += OnChallengeDeclined;
    }

    public void OnEnable()
    {
        // Do a full refresh on enable just to make sure we're up to date with reality
        FriendsList.Instance.Refresh();
    }

    // Button Events
    public void UI_InviteFriend()
    {
        // Everything after the request runs in the callback once the backend returns the invite
        // texts. The shared text is the message, a space, then the URL.
        Backend.Instance.RequestFriendInviteURL(delegate(string inviteSubject, string inviteMessage, string inviteUrl)
        {
            Debug.Log("InviteMessage: " + inviteMessage);
            new BrickWars.Analytics.Events.friend_request().Submit(BrickWars.Analytics.Events.friend_request.source_location.social_screen);
            NativeShare.Share(
                inviteMessage + " " + inviteUrl,
                null,
                string.Empty,
                inviteSubject,
                "text/plain",
                true,
                "Share with");
        });
    }

    public void ChallengeFriend(string playerId)
    {
        // While the waiting popup is open, a second challenge is refused, so only one challenge
        // from this screen is in progress at a time.
        if (m_WaitingForOpponentPopup.isActiveAndEnabled)
        {
            return;
        }

        m_WaitingForOpponentPopup.ShowPopup();

        ChallengeManager.Instance.CreateChallenge(ChallengeManager.ChallengeCode_FriendMatch, playerId, delegate(ChallengeManager.Challenge challenge)
        {
            // Set only when the create callback runs; until then m_CurrentChallenge keeps its
            // previous value.
            m_CurrentChallenge = challenge;
        });
    }

    public void CancelChallenge()
    {
        // If the create callback has not yet delivered a challenge, nothing is stored to withdraw
        // and the call does nothing.
        if (m_CurrentChallenge != null)
        {
            ChallengeManager.Instance.WithdrawChallengeRequest(m_CurrentChallenge);
            m_CurrentChallenge = null;
        }
    }

    public void OnChallengeDeclined(ChallengeManager.Challenge challenge)
    {
        // The null checks let the screen work without these popups assigned.
        if (m_WaitingForOpponentPopup != null)
        {
            m_WaitingForOpponentPopup.OnDismiss();
        }


        if (m_ChallengeDeclinedPopup != null)
        {
            m_ChallengeDeclinedPopup.ShowPopup();
        }
    }
}
