using System;
using System.Collections.Generic;
using BrickWars.Analytics.Events;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Tracks the friend challenges sent to and received from other players, and starts the match
/// connection once the server reports a challenge has started.
/// </summary>
public class ChallengeManager : MonoBehaviour
{
    public delegate void OnChallengeCreated(Challenge challenge);

    public const string ChallengeCode_FriendMatch = "FriendMatch";

    public static Action<Challenge> OnChallengeDeclined;

    public static Action OnChallengeListChanged;

    private static MonoBehaviourSingleton<ChallengeManager> s_Instance =
        new MonoBehaviourSingleton<ChallengeManager>();

    public static ChallengeManager Instance
    {
        get { return s_Instance.GetSingletonInstance(); }
    }

    private readonly List<Challenge> m_PendingIncommingChallenges = new List<Challenge>();
    /// <summary>
    /// At most one outgoing challenge is tracked; CreateChallenge does nothing while this is set.
    /// </summary>
    private Challenge m_PendingOutgoingChallenge;

    public int PendingChallengeCount
    {
        get { return m_PendingIncommingChallenges.Count; }
    }

    public Challenge GetPendingChallenge(int index)
    {
        return m_PendingIncommingChallenges[index];
    }

    public void CreateChallenge(string challengeShortCode, string challengePlayerId, OnChallengeCreated onCreated = null)
    {
        // A second challenge cannot be issued until the first is withdrawn, declined or otherwise
        // removed by a server message.
        if (m_PendingOutgoingChallenge != null)
            return;

        m_PendingOutgoingChallenge = new Challenge();
        m_PendingOutgoingChallenge.m_ChallengeShortCode = challengeShortCode;

        var usersToChallenge = new List<string>();
        usersToChallenge.Add(challengePlayerId);

        // The challenge lapses on the server one hour after it is created, measured in UTC.
        new CreateChallengeRequest()
            .SetChallengeShortCode(challengeShortCode)
            .SetUsersToChallenge(usersToChallenge)
            .SetEndTime(DateTime.UtcNow + new TimeSpan(1 /*hours*/, 0, 0))
            .Send(response =>
            {
                if (Backend.Instance.CheckError(response, "CreateChallengeRequest"))
                    return;

                // The instance id arrives only with the response, so until then the pending
                // challenge has no id and cannot be matched by withdraw or remove.
                m_PendingOutgoingChallenge.m_ChallengeInstanceId = response.ChallengeInstanceId;

                if (onCreated != null)
                {
                    onCreated(m_PendingOutgoingChallenge);
                }

                new friend_challenge_issued().Submit();
            });
    }

    /// <summary>
    /// The local outgoing slot is cleared before the server confirms, so a new challenge can be
    /// issued right away; the response is ignored.
    /// </summary>
    public void WithdrawChallengeRequest(Challenge challenge)
    {
        if (m_PendingOutgoingChallenge != null &&
            m_PendingOutgoingChallenge.m_ChallengeInstanceId == challenge.m_ChallengeInstanceId)
            m_PendingOutgoingChallenge = null;

        new friend_challenge_cancelled().Submit();

        new WithdrawChallengeRequest()
            .SetChallengeInstanceId(challenge.m_ChallengeInstanceId)
            .Send(response => { });
    }

    public void AcceptChallenge(Challenge challenge)
    {
        new AcceptChallengeRequest()
            .SetChallengeInstanceId(challenge.m_ChallengeInstanceId)
            .Send(response => { if (Backend.Instance.CheckError(response, "AcceptChallenge")) return; });
    }

    public void DeclineChallenge(Challenge challenge)
    {
        new DeclineChallengeRequest()
            .SetChallengeInstanceId(challenge.m_ChallengeInstanceId)
            .Send(response =>
            {
                if (Backend.Instance.CheckError(response, "DeclineChallenge"))
                    return;

                // The challenge is removed locally only after the server accepts the decline; on
                // error it stays in the list.
                RemoveChallenge(challenge.m_ChallengeInstanceId, RemovedReason.Other);
            });
    }

    /// <summary>
    /// Subscribes to static message listeners; OnDestroy must remove the same handlers or a
    /// destroyed instance would keep receiving messages.
    /// </summary>
    private void Awake()
    {
        ChallengeIssuedMessage.Listener += OnChallengeIssuedMessage;
        ChallengeAcceptedMessage.Listener += OnChallengeAcceptedMessage;
        ChallengeDeclinedMessage.Listener += OnChallengeDeclinedMessage;
        ChallengeWithdrawnMessage.Listener += OnChallengeWithdrawnMessage;
        ChallengeLapsedMessage.Listener += OnChallengeLapsedMessage;
        ChallengeExpiredMessage.Listener += OnChallengeExpiredMessage;
        ChallengeDrawnMessage.Listener += OnChallengeDrawnMessage;
        ChallengeWonMessage.Listener += OnChallengeWonMessage;
        ChallengeStartedMessage.Listener += OnChallengeStartedMessage;
    }

    private void OnDestroy()
    {
        ChallengeIssuedMessage.Listener -= OnChallengeIssuedMessage;
        ChallengeAcceptedMessage.Listener -= OnChallengeAcceptedMessage;
        ChallengeDeclinedMessage.Listener -= OnChallengeDeclinedMessage;
        ChallengeWithdrawnMessage.Listener -= OnChallengeWithdrawnMessage;
        ChallengeLapsedMessage.Listener -= OnChallengeLapsedMessage;
        ChallengeExpiredMessage.Listener -= OnChallengeExpiredMessage;
        ChallengeDrawnMessage.Listener -= OnChallengeDrawnMessage;
        ChallengeWonMessage.Listener -= OnChallengeWonMessage;
        ChallengeStartedMessage.Listener -= OnChallengeStartedMessage;
    }

    /// <summary>
    /// Removes the matching challenge from both the incoming list and the outgoing slot, since the
    /// same server messages arrive for either side. Listeners are told the list changed even when
    /// no id matched.
    /// </summary>
    private void RemoveChallenge(string challengeInstanceId, RemovedReason reason)
    {
        foreach (var challenge in m_PendingIncommingChallenges)
        {
            if (challenge.m_ChallengeInstanceId != challengeInstanceId)
                continue;

            // Removing inside the foreach is allowed only because the loop breaks at once;
            // carrying on would throw on the changed list.
            m_PendingIncommingChallenges.Remove(challenge);
            break;
        }

        if (m_PendingOutgoingChallenge != null &&
            m_PendingOutgoingChallenge.m_ChallengeInstanceId == challengeInstanceId)
        {
            // Only an outgoing challenge that the other player declined raises
            // OnChallengeDeclined; withdrawals, lapses, expiry and results do not.
            if (reason == RemovedReason.Declined && OnChallengeDeclined != null)
                OnChallengeDeclined(m_PendingOutgoingChallenge);

            m_PendingOutgoingChallenge = null;
        }

        if (OnChallengeListChanged != null)
            OnChallengeListChanged();
    }

    private enum RemovedReason
    {
        Declined,
        Other
    }

    public class Challenge
    {
        public string m_ChallengeShortCode;
        public string m_ChallengeInstanceId;
        public string m_IssuedByPlayerId;
        public string m_IssuedByDisplayName;

        public Challenge()
        {
        }

        public Challenge(ChallengeIssuedMessage._Challenge challenge)
        {
            m_ChallengeShortCode = challenge.ShortCode;
            m_ChallengeInstanceId = challenge.ChallengeId;
            m_IssuedByPlayerId = challenge.Challenger.Id;
            m_IssuedByDisplayName = challenge.Challenger.Name;
        }

        public Challenge(ChallengeAcceptedMessage._Challenge challenge)
        {
            m_ChallengeShortCode = challenge.ShortCode;
            m_ChallengeInstanceId = challenge.ChallengeId;
            m_IssuedByPlayerId = challenge.Challenger.Id;
            m_IssuedByDisplayName = challenge.Challenger.Name;
        }
    }

    #region ChallengeFlow

    #region ChallengesIssued

    private void OnChallengeIssuedMessage(ChallengeIssuedMessage challengeIssued)
    {
        var challenge = new Challenge(challengeIssued.Challenge);

        var challengerIcon = FriendsList.Instance.GetFriendIcon(challenge.m_IssuedByPlayerId);

        ToastManager.Instance.AddToast(challenge.m_IssuedByDisplayName +
                                       " challenged you to a battle!", challengerIcon, null);

        new friend_challenge_received().Submit();

        // Duplicate issued messages are not filtered, so the same challenge could appear twice.
        m_PendingIncommingChallenges.Add(challenge);

        if (OnChallengeListChanged != null)
            OnChallengeListChanged();
    }

    private void OnChallengeAcceptedMessage(ChallengeAcceptedMessage challengeAccepted)
    {
        new friend_challenge_accepted().Submit();
    }

    #endregion

    #region ChallengeRemoved

    private void OnChallengeDeclinedMessage(ChallengeDeclinedMessage message)
    {
        RemoveChallenge(message.Challenge.ChallengeId, RemovedReason.Declined);
        new friend_challenge_rejected().Submit();
    }

    private void OnChallengeWithdrawnMessage(ChallengeWithdrawnMessage message)
    {
        RemoveChallenge(message.Challenge.ChallengeId, RemovedReason.Other);
    }

    private void OnChallengeLapsedMessage(ChallengeLapsedMessage message)
    {
        RemoveChallenge(message.Challenge.ChallengeId, RemovedReason.Other);
    }

    private void OnChallengeExpiredMessage(ChallengeExpiredMessage message)
    {
        RemoveChallenge(message.Challenge.ChallengeId, RemovedReason.Other);
    }

    private void OnChallengeDrawnMessage(ChallengeDrawnMessage message)
    {
        RemoveChallenge(message.Challenge.ChallengeId, RemovedReason.Other);
    }

    private void OnChallengeWonMessage(ChallengeWonMessage message)
    {
        RemoveChallenge(message.Challenge.ChallengeId, RemovedReason.Other);
    }

    #endregion

    #region ChallengeStarted

    private void OnChallengeStartedMessage(ChallengeStartedMessage message)
    {
        // The challenge leaves the pending lists before the match starts, so the UI no longer
        // offers it.
        RemoveChallenge(message.Challenge.ChallengeId, RemovedReason.Other);

        var arena = GlobalConfig.Instance.GetArenaDetails(Identifiers.ArenaId_Begin /*Friend match*/);

        VsMatch.Instance.OnEnteringArena(arena);
        VsMatch.Instance.OnStartedChallenge(message.Challenge.ChallengeId);

        var localUser = BrickWarsUser.GetLocalUser();
        // The player who issued the challenge hosts the match; the other player joins it.
        var hostPlayer = (message.Challenge.Challenger.Id == localUser.PlayerId);

        // The challenge instance id doubles as the match code, so both players reach the same
        // match without another exchange.
        var matchShortCode = message.Challenge.ChallengeId;
        var vsAI = false;

        ConnectionLog.Msg("JoinChallenge as " + (!hostPlayer ? "client" : "host"));

        // Start connection process
        ConnectionManager.Instance.Reset();

        if (hostPlayer)
        {
            ConnectionManager.Instance.CreateMatch(matchShortCode, vsAI, OnJoinMatchSuccess, OnJoinMatchFailed);
        }
        else
        {
            ConnectionManager.Instance.JoinMatch(matchShortCode, OnJoinMatchSuccess, OnJoinMatchFailed);
        }
    }

    #endregion

    #region JoinMatchCallbacks

    private void OnJoinMatchSuccess()
    {
    }

    private void OnJoinMatchFailed()
    {
        OnStartMatchFailure();
    }

    /// <summary>
    /// Closes all connections when creating or joining the match fails.
    /// </summary>
    private void OnStartMatchFailure()
    {
        if (ConnectionManager.Instance != null)
            ConnectionManager.Instance.CloseConnections("OnStartMatchFailure()");
    }

    #endregion

    #endregion
}
