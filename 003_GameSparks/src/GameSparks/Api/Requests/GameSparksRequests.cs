/*
 * Typed request builders that each send a generic log-event or challenge log-event request with a
 * fixed "eventKey", so callers pick the event by choosing a class rather than passing a key. Each
 * constructor passes the base request type name to the base class and stamps the event key into
 * the shared request payload. Setters add named fields to that payload and return the same
 * instance so calls can be chained. Each class overrides BuildResponse to wrap the raw reply in
 * the response type named by its second generic argument.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
namespace GameSparks.Api.Requests
{
	public class LogChallengeEventRequest_GenerateFriendInviteURL : GSTypedRequest<LogChallengeEventRequest_GenerateFriendInviteURL, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GenerateFriendInviteURL() : base("LogChallengeEventRequest")
		{
			// The key is fixed here, so every instance of this class targets the same event.
			request.AddString("eventKey", "GenerateFriendInviteURL");
		}
		
		public LogChallengeEventRequest_GenerateFriendInviteURL SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			// Returning this allows chaining, e.g. new
			// LogChallengeEventRequest_GenerateFriendInviteURL().SetChallengeInstanceId(id).
			return this;
		}
		
		protected override GSTypedResponse BuildResponse( GSObject response )
		{
			// The reply is cast to GSData because the typed response is constructed from that
			// type.
			return new LogChallengeEventResponse( (GSData)response );
		}
	}
}
namespace GameSparks.Api.Requests
{
	public class LogEventRequest_GetAIPersona : GSTypedRequest<LogEventRequest_GetAIPersona, LogEventResponse>
	{
		public LogEventRequest_GetAIPersona() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GetAIPersona");
		}
		
		public LogEventRequest_GetAIPersona Set_SkillRating( long value )
		{
			// SkillRating is sent as a number, not a string.
			request.AddNumber("SkillRating", value);
			return this;
		}
		
		protected override GSTypedResponse BuildResponse( GSObject response )
		{
			return new LogEventResponse( (GSData)response );
		}
	}

	public class LogChallengeEventRequest_GetAIPersona : GSTypedRequest<LogChallengeEventRequest_GetAIPersona, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GetAIPersona() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GetAIPersona");
		}
		
		public LogChallengeEventRequest_GetAIPersona SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		/// <summary>
		/// Uses the same key and numeric type as the plain event variant, so both paths send
		/// SkillRating alike.
		/// </summary>
		public LogChallengeEventRequest_GetAIPersona Set_SkillRating( long value )
		{
			request.AddNumber("SkillRating", value);
			return this;
		}
		
		protected override GSTypedResponse BuildResponse( GSObject response )
		{
			return new LogChallengeEventResponse( (GSData)response );
		}
	}
}
namespace GameSparks.Api.Requests
{
	public class LogEventRequest_GetFriendsStatus : GSTypedRequest<LogEventRequest_GetFriendsStatus, LogEventResponse>
	{
		/// <summary>
		/// With no setters, the event key is the only field this request adds.
		/// </summary>
		public LogEventRequest_GetFriendsStatus() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GetFriendsStatus");
		}
		
		protected override GSTypedResponse BuildResponse( GSObject response )
		{
			return new LogEventResponse( (GSData)response );
		}
	}

	public class LogChallengeEventRequest_GetFriendsStatus : GSTypedRequest<LogChallengeEventRequest_GetFriendsStatus, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GetFriendsStatus() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GetFriendsStatus");
		}
		
		/// <summary>
		/// The challenge variant only differs from the plain one by this field and its base request
		/// type.
		/// </summary>
		public LogChallengeEventRequest_GetFriendsStatus SetChallengeInstanceId( string challengeInstanceId )
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		
		protected override GSTypedResponse BuildResponse( GSObject response )
		{
			return new LogChallengeEventResponse( (GSData)response );
		}
	}
}
