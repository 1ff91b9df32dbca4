/*
 * Builds a LogChallengeEventRequest whose eventKey is fixed to ChangeDeck. Chained setters add the
 * challenge instance id, the selected deck index and a nested deck structure, and each returns
 * this. The reply becomes a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_ChangeDeck : GSTypedRequest<LogChallengeEventRequest_ChangeDeck, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_ChangeDeck() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "ChangeDeck");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_ChangeDeck SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

        public LogChallengeEventRequest_ChangeDeck Set_SelectedDeckIndex( long value )
      	{
          	request.AddNumber("SelectedDeckIndex", value);
          	return this;
        }
        public LogChallengeEventRequest_ChangeDeck Set_Decks( GSData value )
      	{
          	// Decks is attached as a whole nested object through AddObject rather than flattened
          	// into separate keys.
          	request.AddObject("Decks", value);
          	return this;
        }
	}
}
