/*
 * Wraps GameSparks matchmaking in a lazily created singleton that answers one pending search at a
 * time. FindMatch records the arena and match short code, starts analytics, stores the caller's
 * callbacks and sends the request; the request's own reply only reports network errors. The result
 * arrives later as a pushed MatchFoundMessage or MatchNotFoundMessage. Their handlers submit
 * analytics, call the stored callback and then clear both callbacks. CancelMatchMaking sends a
 * cancel for the last arena and short code.
 */
using BrickWars.Analytics.Events;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MatchMaking
{
    public delegate void MatchFound(MatchDetails matchDetails);
    public delegate void MatchMakingFailure(ErrorCode errorCode);

    public enum ErrorCode
    {
        NetworkError,
        TimedOut
    }

    public class MatchDetails
    {
        public string m_MatchId;
        public List<Participant> m_Participants = new List<Participant>();

        /// <summary>
        /// Searches the list in order by player id and returns null when no participant matches.
        /// </summary>
        public Participant GetParticipantWithId(string id)
        {
            foreach (Participant participant in m_Participants)
            {
                if (participant.m_PlayerId == id)
                {
                    return participant;
                }
            }
            return null;
        }

        public class Participant
        {
            public string m_PlayerId;
            /// <summary>
            /// Set to -1 when the message carries no peer id.
            /// </summary>
            public int m_PeerId;
        }
    }

    private static MatchMaking s_MatchMaker;
    private MatchFound m_OnMatchFound;
    private MatchMakingFailure m_OnMatchMakingFailure;
    private int m_ArenaId;
    private string m_MatchShortCode = "OneVsOne";
    private timed_event_matchmaking m_MatchMakingAnalytic;

    /// <summary>
    /// The listeners are attached once here and never removed, because the single instance lives
    /// for the rest of the run.
    /// </summary>
    private MatchMaking()
    {
        MatchFoundMessage.Listener += OnMatchFoundMessage;
        MatchNotFoundMessage.Listener += OnMatchNotFoundMessage;
    }

    public static MatchMaking Instance
    {
        get
        {
            if (s_MatchMaker == null)
            {
                s_MatchMaker = new MatchMaking();
            }
            return s_MatchMaker;
        }
    }

    public void FindMatch(string matchShortCode, int arena_id, MatchFound onMatchFound, MatchMakingFailure onFailure)
    {
        // A new call overwrites the stored arena, short code and callbacks, so only the latest
        // search is answered.
        m_ArenaId = arena_id;
        m_MatchShortCode = matchShortCode;
        new matchmaking().Submit(matchmaking.event_type.start, m_ArenaId);
        m_MatchMakingAnalytic = BrickWars.Analytics.Service.BeginTimedEvent<timed_event_matchmaking>();
        BrickWarsUser user = BrickWarsUser.GetLocalUser();

        m_OnMatchFound = onMatchFound;
        m_OnMatchMakingFailure = onFailure;

        var request = new MatchmakingRequest();
        request.SetSkill(user.SkillRating);
        request.SetMatchShortCode(matchShortCode);
        request.SetMatchGroup(GetMatchGroup(arena_id));

        // Only a failed send is reported here, as NetworkError; a successful send waits for the
        // pushed messages.
        request.Send(response =>
        {
            if(response.HasErrors)
            {
                Debug.LogWarning("Failed to request matchmaking");
                if(onFailure !=  null)
                {
                    onFailure(ErrorCode.NetworkError);
                }
            }
        });
    }

    public void CancelMatchMaking()
    {
        var request = new MatchmakingRequest();
        // Cancels the short code that was last passed to FindMatch.
        request.SetMatchShortCode(m_MatchShortCode).SetMatchGroup(GetMatchGroup(m_ArenaId)).SetAction("cancel")
            .Send(resp => { });
    }

    private string GetMatchGroup(int arenaId)
    {
        // The group is the arena id followed by the build's version hash; for example, arena 3
        // with hash abc gives 3abc. Different arenas or builds therefore use different groups.
        string group = arenaId.ToString() + GlobalConfig.Instance.Version.VersionHash;
        return group;
    }

    void OnMatchFoundMessage(MatchFoundMessage matchFound)
    {
        new matchmaking().Submit(matchmaking.event_type.found_opponent, m_ArenaId);
        if (m_MatchMakingAnalytic != null)
        {
            m_MatchMakingAnalytic.Submit(m_ArenaId);
        }
        MatchDetails details = new MatchDetails();
        details.m_MatchId = matchFound.MatchId;
        
        foreach (MatchFoundMessage._Participant participant in matchFound.Participants)
        {
            MatchDetails.Participant detailsParticipant = new MatchDetails.Participant();
            detailsParticipant.m_PeerId = participant.PeerId ?? -1;
            detailsParticipant.m_PlayerId = participant.Id;
            details.m_Participants.Add(detailsParticipant);
        }

        if (m_OnMatchFound != null)
        {
            m_OnMatchFound(details);
        }

        // Clearing the callbacks means a later found or not-found message skips the caller.
        m_OnMatchFound = null;
        m_OnMatchMakingFailure = null;
    }

    void OnMatchNotFoundMessage(MatchNotFoundMessage matchNotFound)
    {
        new matchmaking().Submit(matchmaking.event_type.not_found, m_ArenaId);
        if (m_OnMatchMakingFailure != null)
        {
            // A not-found message is reported to the caller as TimedOut.
            m_OnMatchMakingFailure(ErrorCode.TimedOut);
        }

        m_OnMatchFound = null;
        m_OnMatchMakingFailure = null;
    }
}
