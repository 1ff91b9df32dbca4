/*
 * Builds a LogChallengeEventRequest with eventKey Dig that carries a challenge instance id and a
 * pair of numeric coordinates. Each setter writes one key and returns this. The reply is wrapped
 * in a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_Dig : GSTypedRequest<LogChallengeEventRequest_Dig, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_Dig() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "Dig");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_Dig SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

        public LogChallengeEventRequest_Dig Set_XCoordinate( long value )
      	{
          	// X and Y are set by separate calls, and nothing here requires both of them to be set
          	// before the request is used.
          	request.AddNumber("XCoordinate", value);
          	return this;
        }
        public LogChallengeEventRequest_Dig Set_YCoordinate( long value )
      	{
          	request.AddNumber("YCoordinate", value);
          	return this;
        }
	}
}
