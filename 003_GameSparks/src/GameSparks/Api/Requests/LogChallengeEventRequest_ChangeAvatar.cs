/*
 * Builds a LogChallengeEventRequest with eventKey fixed to ChangeAvatar. SetChallengeInstanceId
 * and Set_AvatarId fill the payload in any order and return this for chaining. BuildResponse
 * produces a LogChallengeEventResponse from the reply.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_ChangeAvatar : GSTypedRequest<LogChallengeEventRequest_ChangeAvatar, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_ChangeAvatar() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "ChangeAvatar");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_ChangeAvatar SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

        public LogChallengeEventRequest_ChangeAvatar Set_AvatarId( long value )
      	{
          	// The avatar id is stored as a number under AvatarId.
          	request.AddNumber("AvatarId", value);
          	return this;
        }
	}
}
