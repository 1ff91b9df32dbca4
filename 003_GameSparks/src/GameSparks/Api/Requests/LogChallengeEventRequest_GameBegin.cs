/*
 * Builds a LogChallengeEventRequest with eventKey GameBegin, carrying a challenge instance id and
 * a numeric arena id set through chained setters. The server reply is wrapped in a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_GameBegin : GSTypedRequest<LogChallengeEventRequest_GameBegin, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GameBegin() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GameBegin");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_GameBegin SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

        public LogChallengeEventRequest_GameBegin Set_ArenaId( long value )
      	{
          	// The arena id goes in as a number under ArenaId.
          	request.AddNumber("ArenaId", value);
          	return this;
        }
	}
}
