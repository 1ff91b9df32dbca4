/*
 * Builds a LogEventRequest with eventKey GameComplete that reports a finished match. Chained
 * setters add the result, the arena, block counts, opponent id and rating, and a
 * ChallengeInstanceId attribute. BuildResponse wraps the reply in a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_GameComplete : GSTypedRequest<LogEventRequest_GameComplete, LogEventResponse>
	{
		public LogEventRequest_GameComplete() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "GameComplete");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

        public LogEventRequest_GameComplete Set_Result( long value )
      	{
          	// Result goes as a number, and this code assigns no meaning to its values.
          	request.AddNumber("Result", value);
          	return this;
        }
        public LogEventRequest_GameComplete Set_ArenaId( long value )
      	{
          	request.AddNumber("ArenaId", value);
          	return this;
        }
        public LogEventRequest_GameComplete Set_BlocksDestroyed( long value )
      	{
          	// BlocksDestroyed and SpecialBlocksDestroyed are kept as two separate numeric keys.
          	request.AddNumber("BlocksDestroyed", value);
          	return this;
        }
        public LogEventRequest_GameComplete Set_SpecialBlocksDestroyed( long value )
      	{
          	request.AddNumber("SpecialBlocksDestroyed", value);
          	return this;
        }
        public LogEventRequest_GameComplete Set_OpponentPlayerId( string value )
      	{
          	// The opponent id is a string, while the opponent rating set below is a number.
          	request.AddString("OpponentPlayerId", value);
          	return this;
        }
        public LogEventRequest_GameComplete Set_ChallengeInstanceId( string value )
      	{
          	// Here the challenge instance is just a capitalised event attribute, since this class
          	// has no lowercase challengeInstanceId setter.
          	request.AddString("ChallengeInstanceId", value);
          	return this;
        }
        public LogEventRequest_GameComplete Set_OpponentSkillRating( long value )
      	{
          	request.AddNumber("OpponentSkillRating", value);
          	return this;
        }
	}
}
