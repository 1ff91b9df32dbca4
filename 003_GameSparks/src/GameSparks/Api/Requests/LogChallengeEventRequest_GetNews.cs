/*
 * Builds a LogChallengeEventRequest whose eventKey is fixed to GetNews at construction;
 * SetChallengeInstanceId adds the target challenge, and BuildResponse wraps the server reply as a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;  
 
namespace GameSparks.Api.Requests
{
	public class LogChallengeEventRequest_GetNews : GSTypedRequest<LogChallengeEventRequest_GetNews,GameSparks.Api.Responses.LogChallengeEventResponse>
	{
        public LogChallengeEventRequest_GetNews() : base("LogChallengeEventRequest")
        {
        	request.AddString ("eventKey", "GetNews");
        }

		public LogChallengeEventRequest_GetNews SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			// Returning this lets callers chain setters before sending.
			return this;
		}

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new GameSparks.Api.Responses.LogChallengeEventResponse((GSData)response);
        }
	}
}
