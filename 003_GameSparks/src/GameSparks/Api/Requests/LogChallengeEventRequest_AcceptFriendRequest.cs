/*
 * Builds a request named LogChallengeEventRequest whose eventKey is fixed to AcceptFriendRequest
 * in the constructor, so every instance logs that one event. Callers chain SetChallengeInstanceId
 * and Set_FriendRequestId, which both return this. BuildResponse wraps the raw reply in a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_AcceptFriendRequest : GSTypedRequest<LogChallengeEventRequest_AcceptFriendRequest, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_AcceptFriendRequest() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "AcceptFriendRequest");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_AcceptFriendRequest SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

        public LogChallengeEventRequest_AcceptFriendRequest Set_FriendRequestId( string value )
      	{
          	// The value goes in as a string under the capitalised key FriendRequestId, which is a
          	// separate key from the lowercase challengeInstanceId.
          	request.AddString("FriendRequestId", value);
          	return this;
        }
	}
}
