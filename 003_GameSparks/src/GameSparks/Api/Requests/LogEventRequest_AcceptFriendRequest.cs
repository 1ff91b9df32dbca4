/*
 * Builds a request named LogEventRequest with eventKey fixed to AcceptFriendRequest and a
 * FriendRequestId set by a chained setter. The reply is wrapped in a LogEventResponse instead of
 * the challenge response type.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_AcceptFriendRequest : GSTypedRequest<LogEventRequest_AcceptFriendRequest, LogEventResponse>
	{
		public LogEventRequest_AcceptFriendRequest() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "AcceptFriendRequest");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

        public LogEventRequest_AcceptFriendRequest Set_FriendRequestId( string value )
      	{
          	// Stored as a string, and the setter returns this for chaining.
          	request.AddString("FriendRequestId", value);
          	return this;
        }
	}
}
