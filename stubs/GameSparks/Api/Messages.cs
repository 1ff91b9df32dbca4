// Stand-in for the GameSparks SDK client: the standard messages the backend pushes (matchmaking
// and challenges), each with its static Listener. Own code written from what the game's scripts
// call.
using System;
using GameSparks.Core;

namespace GameSparks.Api.Messages
{
    /// <summary>Matchmaking found a match: its id and the participants with their peer ids.</summary>
    public class MatchFoundMessage : GSMessage
    {
        public static Action<MatchFoundMessage> Listener;

        public MatchFoundMessage(GSData data) : base(data) { }

        public string MatchId => response.GetString("matchId");

        public GSEnumerable<_Participant> Participants => new GSEnumerable<_Participant>(response.GetObjectList("participants"), d => new _Participant(d as GSData));

        public override void NotifyListeners()
        {
            if (Listener != null)
            {
                Listener(this);
            }
        }

        /// <summary>One player in the match.</summary>
        public class _Participant : GSTypedResponse
        {
            public _Participant(GSData data) : base(data) { }

            public string Id => response.GetString("id");

            public int? PeerId => response.GetInt("peerId");
        }
    }

    /// <summary>Matchmaking gave up without a match.</summary>
    public class MatchNotFoundMessage : GSMessage
    {
        public static Action<MatchNotFoundMessage> Listener;

        public MatchNotFoundMessage(GSData data) : base(data) { }

        public override void NotifyListeners()
        {
            if (Listener != null)
            {
                Listener(this);
            }
        }
    }

    /// <summary>
    /// Base of the challenge messages: the challenge ("challenge") and one static Listener per
    /// message class (TSelf).
    /// </summary>
    public abstract class ChallengeMessage<TSelf> : GSMessage where TSelf : ChallengeMessage<TSelf>
    {
        public static Action<TSelf> Listener;

        protected ChallengeMessage(GSData data) : base(data) { }

        public _Challenge Challenge
        {
            get
            {
                GSData challenge = response.GetGSData("challenge");
                return challenge == null ? null : new _Challenge(challenge);
            }
        }

        public override void NotifyListeners()
        {
            if (Listener != null)
            {
                Listener((TSelf)this);
            }
        }

        /// <summary>The challenge a message is about.</summary>
        public class _Challenge : GSTypedResponse
        {
            public _Challenge(GSData data) : base(data) { }

            public string ChallengeId => response.GetString("challengeId");

            public _PlayerDetail Challenger
            {
                get
                {
                    GSData challenger = response.GetGSData("challenger");
                    return challenger == null ? null : new _PlayerDetail(challenger);
                }
            }

            public string ShortCode => response.GetString("shortCode");
        }

        /// <summary>A player named in a challenge.</summary>
        public class _PlayerDetail : GSTypedResponse
        {
            public _PlayerDetail(GSData data) : base(data) { }

            public string Id => response.GetString("id");

            public string Name => response.GetString("name");
        }
    }

    /// <summary>Another player challenged this one.</summary>
    public class ChallengeIssuedMessage : ChallengeMessage<ChallengeIssuedMessage>
    {
        public ChallengeIssuedMessage(GSData data) : base(data) { }
    }

    /// <summary>A challenged player accepted.</summary>
    public class ChallengeAcceptedMessage : ChallengeMessage<ChallengeAcceptedMessage>
    {
        public ChallengeAcceptedMessage(GSData data) : base(data) { }
    }

    /// <summary>A challenge started.</summary>
    public class ChallengeStartedMessage : ChallengeMessage<ChallengeStartedMessage>
    {
        public ChallengeStartedMessage(GSData data) : base(data) { }
    }

    /// <summary>A challenged player declined.</summary>
    public class ChallengeDeclinedMessage : ChallengeMessage<ChallengeDeclinedMessage>
    {
        public ChallengeDeclinedMessage(GSData data) : base(data) { }
    }

    /// <summary>The challenger withdrew the challenge.</summary>
    public class ChallengeWithdrawnMessage : ChallengeMessage<ChallengeWithdrawnMessage>
    {
        public ChallengeWithdrawnMessage(GSData data) : base(data) { }
    }

    /// <summary>The challenge lapsed unanswered.</summary>
    public class ChallengeLapsedMessage : ChallengeMessage<ChallengeLapsedMessage>
    {
        public ChallengeLapsedMessage(GSData data) : base(data) { }
    }

    /// <summary>The challenge passed its end time.</summary>
    public class ChallengeExpiredMessage : ChallengeMessage<ChallengeExpiredMessage>
    {
        public ChallengeExpiredMessage(GSData data) : base(data) { }
    }

    /// <summary>The challenge ended in a draw.</summary>
    public class ChallengeDrawnMessage : ChallengeMessage<ChallengeDrawnMessage>
    {
        public ChallengeDrawnMessage(GSData data) : base(data) { }
    }

    /// <summary>The challenge was won.</summary>
    public class ChallengeWonMessage : ChallengeMessage<ChallengeWonMessage>
    {
        public ChallengeWonMessage(GSData data) : base(data) { }
    }
}
