/*
 * Runs the matchmaking popup from search to join. Showing the popup resets the connection manager
 * and starts a OneVsOne search in the first arena, while Update changes the status text as time
 * passes. When a match is found, the participant with peer id 1 creates the network match and any
 * other participant joins it. Success dismisses the popup and spawns network objects on an active
 * server. Matchmaking or join failure closes connections and dismisses the popup. UI_Cancel and
 * UI_ForceAIMatch are the player's other ways out.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Networking;

public class FindingOpponentScreen : MonoBehaviour
{
    public PopupBase m_SelfPopup;
    public TextMeshProUGUI m_StatusText;
    float m_SearchingTime;

    void OnPopupShown()
    {
		// With no ConnectionManager, no search is made and the GamePlay scene is loaded directly.
		if (ConnectionManager.Instance == null)
		{
			LoadingScreen.Instance.TransitionToScene("GamePlay");
			return;
		}

		ConnectionLog.Msg("FindingOpponentScreen - OnPopupShown(), set LocalPeerId to -1");
        ConnectionManager.Instance.Reset();
        {
            // Arena to search in: the first arena.
            int arenaId = Identifiers.ArenaId_Begin;
            MatchMaking.Instance.FindMatch("OneVsOne", arenaId, OnFoundMatch, OnMatchmakingFailed);
            // Resetting the timer makes the status messages start again from the first one for
            // each new search.
            m_SearchingTime = 0.0f;
        }
    }

    void Update()
    {
        m_SearchingTime += Time.deltaTime;
        if (m_StatusText != null)
        {
            // The thresholds pick the text by seconds searched. For example, 3.0 s shows the
            // second message, and 8.0 s or more shows the last one.
            if (m_SearchingTime < 1.5f)
                m_StatusText.text = "Finding an Opponent that matches your skill level...";
            else if (m_SearchingTime < 4.0f)
                m_StatusText.text = "Considering players near your skill level...";
            else if (m_SearchingTime < 8.0f)
                m_StatusText.text = "Searching a wider range of players...";
            else
                m_StatusText.text = "Trying to find a match with any player...";
        }
    }

    /// <summary>
    /// Stops the search before closing connections and dismissing, so a pending match result is not
    /// acted on after the popup closes.
    /// </summary>
    public void UI_Cancel()
    {
        MatchMaking.Instance.CancelMatchMaking();
        if (ConnectionManager.Instance != null)
            ConnectionManager.Instance.CloseConnections("ui_cancel");
        m_SelfPopup.OnDismiss();
    }

    public void UI_ForceAIMatch()
    {
        var lUser = BrickWarsUser.GetLocalUser();

        ConnectionLog.Msg("Finding OpponentScren.ForceAIMatch");

        // The match id is the local player id plus "_vsai", for example "p42" becomes "p42_vsai".
        // The true argument marks the match as an AI game.
        ConnectionManager.Instance.CreateMatch(lUser.PlayerId + "_vsai", true, OnJoinMatchSuccess, OnJoinMatchFailed);

        if (MatchMaking.Instance != null)
        {
            ConnectionLog.Msg(" cancel matchmaking, is AI game");
            MatchMaking.Instance.CancelMatchMaking();
        }
    }

    void OnFoundMatch(MatchMaking.MatchDetails matchDetails)
    {
        ConnectionLog.Msg("OnFoundMatch");
        var lUser = BrickWarsUser.GetLocalUser();
        MatchMaking.MatchDetails.Participant localParticipant = matchDetails.GetParticipantWithId(lUser.PlayerId);
        // One participant means an AI game: two or more means a human opponent.
        bool isAiGame = matchDetails.m_Participants.Count < 2;//AI games have only one participat (yourself).
        // Peer id 1 is the host and creates the match; any other peer id joins the match created
        // by the host.
        bool isOwner = localParticipant.m_PeerId == 1;
        ConnectionLog.Msg("FindingOpponentScreen.OnFoundMatch");
        ConnectionLog.Msg(" Found Match: '" + matchDetails.m_MatchId + "', joining as '"+ (isOwner ? "host" : "client")+"'");
        ConnectionLog.Msg("Participants:");
        if (matchDetails.m_Participants.Count > 0)
            ConnectionLog.Msg(" " + matchDetails.m_Participants[0].m_PlayerId);
        if (matchDetails.m_Participants.Count > 1)
            ConnectionLog.Msg(" " + matchDetails.m_Participants[1].m_PlayerId);
        if (isOwner)
        {
            ConnectionManager.Instance.CreateMatch(matchDetails.m_MatchId, isAiGame, OnJoinMatchSuccess, OnJoinMatchFailed);
        }
        else
        {
            ConnectionManager.Instance.JoinMatch(matchDetails.m_MatchId, OnJoinMatchSuccess, OnJoinMatchFailed);
        }
    }

    void OnMatchmakingFailed(MatchMaking.ErrorCode errorCode)
    {
        ConnectionLog.Msg("OnMatchmakingFailed with code " + errorCode.ToString());
        OnStartMatchFailure();
    }

    void OnJoinMatchFailed()
    {
        ConnectionLog.Msg("OnJoinMatchFailed");
        OnStartMatchFailure();
    }

    void OnJoinMatchSuccess()
    {
        ConnectionLog.Msg("OnJoinMatchSuccess");
        m_SelfPopup.OnDismiss();

		// NetworkServer is active only on the side hosting the server, so only the host spawns the
		// scene's network objects.
		if (NetworkServer.active)
			NetworkServer.SpawnObjects();
	}

    /// <summary>
    /// Common failure path for both matchmaking and join errors, so either one closes connections
    /// and dismisses the popup the same way.
    /// </summary>
    void OnStartMatchFailure()
    {
        ConnectionLog.Msg("OnStartMatchFailure");
        if (ConnectionManager.Instance != null)
            ConnectionManager.Instance.CloseConnections("OnStartMatchFailure()");
        m_SelfPopup.OnDismiss();
    }
}
