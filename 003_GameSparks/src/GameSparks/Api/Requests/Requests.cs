/*
 * Defines typed request wrappers, one per server event or leaderboard. Each class derives from
 * GSTypedRequest with itself and its response type as type arguments, so its setters return the
 * concrete class. A constructor hands the base a request type name ("LogEventRequest",
 * "LogChallengeEventRequest", "LeaderboardDataRequest" or "AroundMeLeaderboardRequest"). It then
 * writes the fixed key that selects the event or leaderboard into the inherited request object.
 * Setters add further named fields to that object and return this, so a request is built in one
 * expression. BuildResponse overrides the base hook that turns the raw reply object into the
 * matching typed response.
 */
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using GameSparks.Core;

namespace GameSparks.Api.Requests {
	/// <summary>
	/// Sends the GetOnlineCount event with nothing but its event key, and reads the reply as a
	/// plain LogEventResponse.
	/// </summary>
	public class LogEventRequest_GetOnlineCount : GSTypedRequest<LogEventRequest_GetOnlineCount,LogEventResponse> {
		
		/// <summary>
		/// C# runs the base constructor before this body, so the request type name is in place
		/// before the event key is added below.
		/// </summary>
		public LogEventRequest_GetOnlineCount() : base("LogEventRequest")
		{
            // The eventKey string is all that separates this request from every other
            // LogEventRequest in the file; a typo here still compiles but names a different event.
            request.AddString("eventKey", "GetOnlineCount");
		}

        /// <summary>
        /// Casts the raw reply to GSData and wraps it in a LogEventResponse; nothing event-specific
        /// is exposed, so callers read results through the generic response.
        /// </summary>
        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }
		
	}

	
	/// <summary>
	/// Challenge-scoped counterpart of the GetOnlineCount request: same event key, but sent as a
	/// LogChallengeEventRequest and answered with a LogChallengeEventResponse.
	/// </summary>
	public class LogChallengeEventRequest_GetOnlineCount : GSTypedRequest<LogChallengeEventRequest_GetOnlineCount,LogChallengeEventResponse> {
		
		public LogChallengeEventRequest_GetOnlineCount() : base("LogChallengeEventRequest")
		{
            request.AddString("eventKey", "GetOnlineCount");
		}
		
		/// <summary>
		/// Adds challengeInstanceId to tie the event to one challenge instance; every
		/// LogChallengeEventRequest class here has this setter, and none of the plain
		/// LogEventRequest classes do.
		/// </summary>
		public LogChallengeEventRequest_GetOnlineCount SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			// Returning this lets the call sit in a chain, e.g. new
			// LogChallengeEventRequest_GetOnlineCount().SetChallengeInstanceId(id), before the
			// request is sent.
			return this;
		}

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse((GSData)response);
        }
		
	}

	
	/// <summary>
	/// Fires OpenFreeChest with only its event key and no further fields.
	/// </summary>
	public class LogEventRequest_OpenFreeChest : GSTypedRequest<LogEventRequest_OpenFreeChest,LogEventResponse> {
		
		public LogEventRequest_OpenFreeChest() : base("LogEventRequest")
		{
            request.AddString("eventKey", "OpenFreeChest");
		}

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }
		
	}

	
	/// <summary>
	/// Challenge-scoped OpenFreeChest; the challenge instance is set through
	/// SetChallengeInstanceId.
	/// </summary>
	public class LogChallengeEventRequest_OpenFreeChest : GSTypedRequest<LogChallengeEventRequest_OpenFreeChest,LogChallengeEventResponse> {
		
		public LogChallengeEventRequest_OpenFreeChest() : base("LogChallengeEventRequest")
		{
            request.AddString("eventKey", "OpenFreeChest");
		}
		
		public LogChallengeEventRequest_OpenFreeChest SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse((GSData)response);
        }
		
	}

	
	/// <summary>
	/// Fires OpenRewardChest with only its event key; apart from that key string it is built the
	/// same way as the free-chest request.
	/// </summary>
	public class LogEventRequest_OpenRewardChest : GSTypedRequest<LogEventRequest_OpenRewardChest,LogEventResponse> {
		
		public LogEventRequest_OpenRewardChest() : base("LogEventRequest")
		{
            request.AddString("eventKey", "OpenRewardChest");
		}

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }
		
	}

	
	/// <summary>
	/// Challenge-scoped OpenRewardChest, differing from the plain one only in request type,
	/// response type and the challenge setter.
	/// </summary>
	public class LogChallengeEventRequest_OpenRewardChest : GSTypedRequest<LogChallengeEventRequest_OpenRewardChest,LogChallengeEventResponse> {
		
		public LogChallengeEventRequest_OpenRewardChest() : base("LogChallengeEventRequest")
		{
            request.AddString("eventKey", "OpenRewardChest");
		}
		
		public LogChallengeEventRequest_OpenRewardChest SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse((GSData)response);
        }
		
	}

	
	/// <summary>
	/// Fires OpenSlotChest and carries the chosen slot in a SlotIndex number field.
	/// </summary>
	public class LogEventRequest_OpenSlotChest : GSTypedRequest<LogEventRequest_OpenSlotChest,LogEventResponse> {
		
		public LogEventRequest_OpenSlotChest() : base("LogEventRequest")
		{
            request.AddString("eventKey", "OpenSlotChest");
		}
		
		/// <summary>
		/// For example, Set_SlotIndex(2) adds SlotIndex = 2 next to eventKey = OpenSlotChest. Field
		/// names are plain strings, so renaming the method changes nothing on the wire, while
		/// editing the string does.
		/// </summary>
		public LogEventRequest_OpenSlotChest Set_SlotIndex(long value)
		{
			request.AddNumber("SlotIndex", value);
			return this;
		}

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }
		
	}

	
	/// <summary>
	/// Challenge-scoped OpenSlotChest; it accepts both the challenge instance and the slot index,
	/// in either order.
	/// </summary>
	public class LogChallengeEventRequest_OpenSlotChest : GSTypedRequest<LogChallengeEventRequest_OpenSlotChest,LogChallengeEventResponse> {
		
		public LogChallengeEventRequest_OpenSlotChest() : base("LogChallengeEventRequest")
		{
            request.AddString("eventKey", "OpenSlotChest");
		}
		
		public LogChallengeEventRequest_OpenSlotChest SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		/// <summary>
		/// Same SlotIndex field as the plain request, so the two variants send identically named
		/// data.
		/// </summary>
		public LogChallengeEventRequest_OpenSlotChest Set_SlotIndex(long value)
		{
			request.AddNumber("SlotIndex", value);
			return this;
		}

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse((GSData)response);
        }
		
	}

	
	/// <summary>
	/// Sends PlayerLogin with up to three descriptors of the client build; a setter that is never
	/// called leaves its field out of the request entirely.
	/// </summary>
	public class LogEventRequest_PlayerLogin : GSTypedRequest<LogEventRequest_PlayerLogin,LogEventResponse> {
		
		public LogEventRequest_PlayerLogin() : base("LogEventRequest")
		{
            request.AddString("eventKey", "PlayerLogin");
		}
		
		/// <summary>
		/// ClientVersion is sent as text, so any version format the caller chooses passes through
		/// unchanged.
		/// </summary>
		public LogEventRequest_PlayerLogin Set_ClientVersion(string value)
		{
			request.AddString("ClientVersion", value);
			return this;
		}
		
		public LogEventRequest_PlayerLogin Set_ClientSKU(string value)
		{
			request.AddString("ClientSKU", value);
			return this;
		}
		
		/// <summary>
		/// VersionHash goes out through AddNumber, while the other two go out as strings. For
		/// example, .Set_ClientVersion("1.2").Set_VersionHash(42) yields ClientVersion = "1.2" and
		/// VersionHash = 42.
		/// </summary>
		public LogEventRequest_PlayerLogin Set_VersionHash(long value)
		{
			request.AddNumber("VersionHash", value);
			return this;
		}

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }
		
	}

	
	/// <summary>
	/// Challenge-scoped PlayerLogin with the same three client fields plus the challenge instance
	/// id.
	/// </summary>
	public class LogChallengeEventRequest_PlayerLogin : GSTypedRequest<LogChallengeEventRequest_PlayerLogin,LogChallengeEventResponse> {
		
		public LogChallengeEventRequest_PlayerLogin() : base("LogChallengeEventRequest")
		{
            request.AddString("eventKey", "PlayerLogin");
		}
		
		public LogChallengeEventRequest_PlayerLogin SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_PlayerLogin Set_ClientVersion(string value)
		{
			request.AddString("ClientVersion", value);
			return this;
		}
		
		public LogChallengeEventRequest_PlayerLogin Set_ClientSKU(string value)
		{
			request.AddString("ClientSKU", value);
			return this;
		}
		
		public LogChallengeEventRequest_PlayerLogin Set_VersionHash(long value)
		{
			request.AddNumber("VersionHash", value);
			return this;
		}

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse((GSData)response);
        }
		
	}

	
	/// <summary>
	/// Sends PostFeedback with the feedback text in a Body field.
	/// </summary>
	public class LogEventRequest_PostFeedback : GSTypedRequest<LogEventRequest_PostFeedback,LogEventResponse> {
		
		public LogEventRequest_PostFeedback() : base("LogEventRequest")
		{
            request.AddString("eventKey", "PostFeedback");
		}
		
		/// <summary>
		/// The text goes into Body as given; this client code makes no length or empty-string
		/// check.
		/// </summary>
		public LogEventRequest_PostFeedback Set_Body(string value)
		{
			request.AddString("Body", value);
			return this;
		}

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }
		
	}

	
	/// <summary>
	/// Challenge-scoped PostFeedback, carrying the same Body field.
	/// </summary>
	public class LogChallengeEventRequest_PostFeedback : GSTypedRequest<LogChallengeEventRequest_PostFeedback,LogChallengeEventResponse> {
		
		public LogChallengeEventRequest_PostFeedback() : base("LogChallengeEventRequest")
		{
            request.AddString("eventKey", "PostFeedback");
		}
		
		public LogChallengeEventRequest_PostFeedback SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_PostFeedback Set_Body(string value)
		{
			request.AddString("Body", value);
			return this;
		}

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse((GSData)response);
        }
		
	}

	
	/// <summary>
	/// Sends RemoveFriend, naming the friend to drop by a PlayerId string.
	/// </summary>
	public class LogEventRequest_RemoveFriend : GSTypedRequest<LogEventRequest_RemoveFriend,LogEventResponse> {
		
		public LogEventRequest_RemoveFriend() : base("LogEventRequest")
		{
            request.AddString("eventKey", "RemoveFriend");
		}
		
		/// <summary>
		/// PlayerId is passed through as given; no format check is made here.
		/// </summary>
		public LogEventRequest_RemoveFriend Set_PlayerId(string value)
		{
			request.AddString("PlayerId", value);
			return this;
		}

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }
		
	}

	
	/// <summary>
	/// Challenge-scoped RemoveFriend with the same PlayerId field.
	/// </summary>
	public class LogChallengeEventRequest_RemoveFriend : GSTypedRequest<LogChallengeEventRequest_RemoveFriend,LogChallengeEventResponse> {
		
		public LogChallengeEventRequest_RemoveFriend() : base("LogChallengeEventRequest")
		{
            request.AddString("eventKey", "RemoveFriend");
		}
		
		public LogChallengeEventRequest_RemoveFriend SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_RemoveFriend Set_PlayerId(string value)
		{
			request.AddString("PlayerId", value);
			return this;
		}

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse((GSData)response);
        }
		
	}

	
	/// <summary>
	/// Sends SubmitEloLeaderboard with a rating in an Elo number field.
	/// </summary>
	public class LogEventRequest_SubmitEloLeaderboard : GSTypedRequest<LogEventRequest_SubmitEloLeaderboard,LogEventResponse> {
		
		public LogEventRequest_SubmitEloLeaderboard() : base("LogEventRequest")
		{
            request.AddString("eventKey", "SubmitEloLeaderboard");
		}
		
		/// <summary>
		/// The parameter is a long, so a fractional rating has to be rounded by the caller before
		/// it is passed.
		/// </summary>
		public LogEventRequest_SubmitEloLeaderboard Set_Elo(long value)
		{
			request.AddNumber("Elo", value);
			return this;
		}

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }
		
	}

	
	/// <summary>
	/// Challenge-scoped rating submission, carrying the same Elo field.
	/// </summary>
	public class LogChallengeEventRequest_SubmitEloLeaderboard : GSTypedRequest<LogChallengeEventRequest_SubmitEloLeaderboard,LogChallengeEventResponse> {
		
		public LogChallengeEventRequest_SubmitEloLeaderboard() : base("LogChallengeEventRequest")
		{
            request.AddString("eventKey", "SubmitEloLeaderboard");
		}
		
		public LogChallengeEventRequest_SubmitEloLeaderboard SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_SubmitEloLeaderboard Set_Elo(long value)
		{
			request.AddNumber("Elo", value);
			return this;
		}

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse((GSData)response);
        }
		
	}

	
	/// <summary>
	/// Fires TestScript with only its event key.
	/// </summary>
	public class LogEventRequest_TestScript : GSTypedRequest<LogEventRequest_TestScript,LogEventResponse> {
		
		public LogEventRequest_TestScript() : base("LogEventRequest")
		{
            request.AddString("eventKey", "TestScript");
		}

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }
		
	}

	
	/// <summary>
	/// Challenge-scoped TestScript with no fields beyond the key and the optional challenge
	/// instance.
	/// </summary>
	public class LogChallengeEventRequest_TestScript : GSTypedRequest<LogChallengeEventRequest_TestScript,LogChallengeEventResponse> {
		
		public LogChallengeEventRequest_TestScript() : base("LogChallengeEventRequest")
		{
            request.AddString("eventKey", "TestScript");
		}
		
		public LogChallengeEventRequest_TestScript SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse((GSData)response);
        }
		
	}

	
	/// <summary>
	/// Sends UpdatePlayerDetails; either field may be set alone, since each setter adds only its
	/// own key.
	/// </summary>
	public class LogEventRequest_UpdatePlayerDetails : GSTypedRequest<LogEventRequest_UpdatePlayerDetails,LogEventResponse> {
		
		public LogEventRequest_UpdatePlayerDetails() : base("LogEventRequest")
		{
            request.AddString("eventKey", "UpdatePlayerDetails");
		}
		
		public LogEventRequest_UpdatePlayerDetails Set_DisplayName(string value)
		{
			request.AddString("DisplayName", value);
			return this;
		}
		
		/// <summary>
		/// AvatarId is numeric while DisplayName is text, matching AddNumber and AddString
		/// respectively.
		/// </summary>
		public LogEventRequest_UpdatePlayerDetails Set_AvatarId(long value)
		{
			request.AddNumber("AvatarId", value);
			return this;
		}

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }
		
	}

	
	/// <summary>
	/// Challenge-scoped UpdatePlayerDetails with the same DisplayName and AvatarId fields.
	/// </summary>
	public class LogChallengeEventRequest_UpdatePlayerDetails : GSTypedRequest<LogChallengeEventRequest_UpdatePlayerDetails,LogChallengeEventResponse> {
		
		public LogChallengeEventRequest_UpdatePlayerDetails() : base("LogChallengeEventRequest")
		{
            request.AddString("eventKey", "UpdatePlayerDetails");
		}
		
		public LogChallengeEventRequest_UpdatePlayerDetails SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_UpdatePlayerDetails Set_DisplayName(string value)
		{
			request.AddString("DisplayName", value);
			return this;
		}
		
		public LogChallengeEventRequest_UpdatePlayerDetails Set_AvatarId(long value)
		{
			request.AddNumber("AvatarId", value);
			return this;
		}

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse((GSData)response);
        }
		
	}

	
	/// <summary>
	/// Sends UpdateNewsState for one news item, picked by Id, with read and liked states.
	/// </summary>
	public class LogEventRequest_UpdateNewsState : GSTypedRequest<LogEventRequest_UpdateNewsState,LogEventResponse> {
		
		public LogEventRequest_UpdateNewsState() : base("LogEventRequest")
		{
            request.AddString("eventKey", "UpdateNewsState");
		}
		
		public LogEventRequest_UpdateNewsState Set_Id(long value)
		{
			request.AddNumber("Id", value);
			return this;
		}
		
		/// <summary>
		/// HasRead and HasLiked go through AddNumber rather than AddBoolean, so the caller passes a
		/// long, not a bool.
		/// </summary>
		public LogEventRequest_UpdateNewsState Set_HasRead(long value)
		{
			request.AddNumber("HasRead", value);
			return this;
		}
		
		public LogEventRequest_UpdateNewsState Set_HasLiked(long value)
		{
			request.AddNumber("HasLiked", value);
			return this;
		}

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }
		
	}

	
	/// <summary>
	/// Challenge-scoped UpdateNewsState with the same Id, HasRead and HasLiked fields.
	/// </summary>
	public class LogChallengeEventRequest_UpdateNewsState : GSTypedRequest<LogChallengeEventRequest_UpdateNewsState,LogChallengeEventResponse> {
		
		public LogChallengeEventRequest_UpdateNewsState() : base("LogChallengeEventRequest")
		{
            request.AddString("eventKey", "UpdateNewsState");
		}
		
		public LogChallengeEventRequest_UpdateNewsState SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		public LogChallengeEventRequest_UpdateNewsState Set_Id(long value)
		{
			request.AddNumber("Id", value);
			return this;
		}
		
		public LogChallengeEventRequest_UpdateNewsState Set_HasRead(long value)
		{
			request.AddNumber("HasRead", value);
			return this;
		}
		
		public LogChallengeEventRequest_UpdateNewsState Set_HasLiked(long value)
		{
			request.AddNumber("HasLiked", value);
			return this;
		}

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse((GSData)response);
        }
		
	}

	
	/// <summary>
	/// Reads the EloLeaderboard leaderboard. The constructor fixes leaderboardShortCode instead of
	/// an eventKey, and the reply is wrapped in the Elo-specific response that exposes typed
	/// entries.
	/// </summary>
	public class LeaderboardDataRequest_EloLeaderboard : GSTypedRequest<LeaderboardDataRequest_EloLeaderboard,LeaderboardDataResponse_EloLeaderboard> {
		
		public LeaderboardDataRequest_EloLeaderboard() : base("LeaderboardDataRequest")
		{
            request.AddString("leaderboardShortCode", "EloLeaderboard");
		}
		
		public LeaderboardDataRequest_EloLeaderboard SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		/// <summary>
		/// entryCount is sent as a number; this code does not bound it.
		/// </summary>
		public LeaderboardDataRequest_EloLeaderboard SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}

		/// <summary>
		/// List fields go through AddStringList; friendIds, teamIds and teamTypes each have their
		/// own key and setter.
		/// </summary>
		public LeaderboardDataRequest_EloLeaderboard SetFriendIds(List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		
		/// <summary>
		/// includeFirst and includeLast are separate number fields beside entryCount and offset.
		/// </summary>
		public LeaderboardDataRequest_EloLeaderboard SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		
		public LeaderboardDataRequest_EloLeaderboard SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		
		/// <summary>
		/// offset exists on this request only; the around-me request below has no offset setter.
		/// </summary>
		public LeaderboardDataRequest_EloLeaderboard SetOffset(long offset)
		{
			request.AddNumber("offset", offset);
			return this;
		}
		
		/// <summary>
		/// The social setters here and on the around-me request use the only boolean fields in the
		/// file.
		/// </summary>
		public LeaderboardDataRequest_EloLeaderboard SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		
		public LeaderboardDataRequest_EloLeaderboard SetTeamIds(List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		
		public LeaderboardDataRequest_EloLeaderboard SetTeamTypes(List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}

        /// <summary>
        /// Unlike the event requests, the raw reply is handed to the response constructor without
        /// an explicit GSData cast.
        /// </summary>
        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LeaderboardDataResponse_EloLeaderboard(response);
        }
		
	}

	
	/// <summary>
	/// Around-me view of EloLeaderboard; it shares the list, count and first/last setters with the
	/// data request but has no offset and no challenge instance setter.
	/// </summary>
	public class AroundMeLeaderboardRequest_EloLeaderboard : GSTypedRequest<AroundMeLeaderboardRequest_EloLeaderboard,AroundMeLeaderboardResponse_EloLeaderboard> {
		
		public AroundMeLeaderboardRequest_EloLeaderboard() : base("AroundMeLeaderboardRequest")
		{
            // Fixed to EloLeaderboard, so the typed response can read its entries with the
            // Elo-specific wrapper.
            request.AddString("leaderboardShortCode", "EloLeaderboard");
		}
		
		public AroundMeLeaderboardRequest_EloLeaderboard SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}

		public AroundMeLeaderboardRequest_EloLeaderboard SetFriendIds(List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		
		public AroundMeLeaderboardRequest_EloLeaderboard SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		
		public AroundMeLeaderboardRequest_EloLeaderboard SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		
		public AroundMeLeaderboardRequest_EloLeaderboard SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		
		public AroundMeLeaderboardRequest_EloLeaderboard SetTeamIds(List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		
		public AroundMeLeaderboardRequest_EloLeaderboard SetTeamTypes(List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}

        /// <summary>
        /// Wraps the reply in the Elo around-me response, whose properties yield typed entries.
        /// </summary>
        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new AroundMeLeaderboardResponse_EloLeaderboard(response);
        }
		
	}

}
