// Stand-in for the GameSparks SDK client: the standard responses the game reads. Own code written
// from what the game's scripts call; each getter reads one field of the answer.
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    /// <summary>Answer to a LogEventRequest ("scriptData" holds the event's result).</summary>
    public class LogEventResponse : GSTypedResponse
    {
        public LogEventResponse(GSData data) : base(data) { }
    }

    /// <summary>Answer to a LogChallengeEventRequest.</summary>
    public class LogChallengeEventResponse : GSTypedResponse
    {
        public LogChallengeEventResponse(GSData data) : base(data) { }
    }

    /// <summary>Answer to an authentication request (the connection keeps its token and user id).</summary>
    public class AuthenticationResponse : GSTypedResponse
    {
        public AuthenticationResponse(GSData data) : base(data) { }

        public string DisplayName => response.GetString("displayName");
    }

    /// <summary>Answer to an AccountDetailsRequest.</summary>
    public class AccountDetailsResponse : GSTypedResponse
    {
        public AccountDetailsResponse(GSData data) : base(data) { }

        /// <summary>The linked social accounts by system id ("FB": id), from "externalIds".</summary>
        public GSData ExternalIds => response.GetGSData("externalIds");

        public string UserId => response.GetString("userId");
    }

    /// <summary>Answer to a ChangeUserDetailsRequest.</summary>
    public class ChangeUserDetailsResponse : GSTypedResponse
    {
        public ChangeUserDetailsResponse(GSData data) : base(data) { }
    }

    /// <summary>Answer to a GetDownloadableRequest: the file's URL.</summary>
    public class GetDownloadableResponse : GSTypedResponse
    {
        public GetDownloadableResponse(GSData data) : base(data) { }

        public string Url => response.GetString("url");
    }

    /// <summary>Answer to a SocialDisconnectRequest.</summary>
    public class SocialDisconnectResponse : GSTypedResponse
    {
        public SocialDisconnectResponse(GSData data) : base(data) { }
    }

    /// <summary>Answer to a MatchmakingRequest (the match itself comes as a message).</summary>
    public class MatchmakingResponse : GSTypedResponse
    {
        public MatchmakingResponse(GSData data) : base(data) { }
    }

    /// <summary>Answer to a CreateChallengeRequest.</summary>
    public class CreateChallengeResponse : GSTypedResponse
    {
        public CreateChallengeResponse(GSData data) : base(data) { }

        public string ChallengeInstanceId => response.GetString("challengeInstanceId");
    }

    /// <summary>Answer to a WithdrawChallengeRequest.</summary>
    public class WithdrawChallengeResponse : GSTypedResponse
    {
        public WithdrawChallengeResponse(GSData data) : base(data) { }
    }

    /// <summary>Answer to an AcceptChallengeRequest.</summary>
    public class AcceptChallengeResponse : GSTypedResponse
    {
        public AcceptChallengeResponse(GSData data) : base(data) { }
    }

    /// <summary>Answer to a DeclineChallengeRequest.</summary>
    public class DeclineChallengeResponse : GSTypedResponse
    {
        public DeclineChallengeResponse(GSData data) : base(data) { }
    }

    /// <summary>Answer to a LeaderboardDataRequest: the entries in "data".</summary>
    public class LeaderboardDataResponse : GSTypedResponse
    {
        public LeaderboardDataResponse(GSData data) : base(data) { }

        public GSEnumerable<_LeaderboardData> Data => new GSEnumerable<_LeaderboardData>(response.GetObjectList("data"), d => new _LeaderboardData(d as GSData));

        /// <summary>One leaderboard entry: rank, player and the leaderboard's own fields.</summary>
        public class _LeaderboardData : GSTypedResponse
        {
            public _LeaderboardData(GSData data) : base(data) { }

            public long? Rank => response.GetLong("rank");

            public string UserId => response.GetString("userId");

            public string UserName => response.GetString("userName");
        }
    }

    /// <summary>Answer to an AroundMeLeaderboardRequest (entries around the player).</summary>
    public class AroundMeLeaderboardResponse : GSTypedResponse
    {
        public AroundMeLeaderboardResponse(GSData data) : base(data) { }
    }
}
