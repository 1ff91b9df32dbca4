/*
 * Builds a LogEventRequest whose only payload is eventKey GenerateFriendInviteURL, fixed in the
 * constructor. It has no setters, and BuildResponse wraps the reply in a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_GenerateFriendInviteURL : GSTypedRequest<LogEventRequest_GenerateFriendInviteURL, LogEventResponse>
	{
		public LogEventRequest_GenerateFriendInviteURL() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "GenerateFriendInviteURL");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

	}
}
