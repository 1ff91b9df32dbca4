/*
 * Builds a LogChallengeEventRequest with eventKey GameComplete that reports a finished match.
 * Chained setters add the result, the arena, block counts and opponent details to the same request
 * object, and each setter returns this. BuildResponse wraps the reply in a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_GameComplete : GSTypedRequest<LogChallengeEventRequest_GameComplete, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_GameComplete() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "GameComplete");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_GameComplete SetChallengeInstanceId(string challengeInstanceId)
		{
			// This setter writes the lowercase key challengeInstanceId.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

        public LogChallengeEventRequest_GameComplete Set_Result( long value )
      	{
          	// Result is sent as a plain number, and this code gives its values no meaning.
          	request.AddNumber("Result", value);
          	return this;
        }
        public LogChallengeEventRequest_GameComplete Set_ArenaId( long value )
      	{
          	request.AddNumber("ArenaId", value);
          	return this;
        }
        public LogChallengeEventRequest_GameComplete Set_BlocksDestroyed( long value )
      	{
          	// The two block counts go under separate keys, BlocksDestroyed and
          	// SpecialBlocksDestroyed, both as numbers.
          	request.AddNumber("BlocksDestroyed", value);
          	return this;
        }
        public LogChallengeEventRequest_GameComplete Set_SpecialBlocksDestroyed( long value )
      	{
          	request.AddNumber("SpecialBlocksDestroyed", value);
          	return this;
        }
        public LogChallengeEventRequest_GameComplete Set_OpponentPlayerId( string value )
      	{
          	// The opponent is identified by a string id, while OpponentSkillRating below is
          	// numeric.
          	request.AddString("OpponentPlayerId", value);
          	return this;
        }
        public LogChallengeEventRequest_GameComplete Set_ChallengeInstanceId( string value )
      	{
          	// This writes the capitalised key ChallengeInstanceId, so it adds a field distinct
          	// from the one written by SetChallengeInstanceId, and calling both puts both keys in
          	// the request.
          	request.AddString("ChallengeInstanceId", value);
          	return this;
        }
        public LogChallengeEventRequest_GameComplete Set_OpponentSkillRating( long value )
      	{
          	request.AddNumber("OpponentSkillRating", value);
          	return this;
        }
	}
}
