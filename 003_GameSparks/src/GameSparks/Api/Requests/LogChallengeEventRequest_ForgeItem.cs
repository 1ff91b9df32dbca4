/*
 * Builds a LogChallengeEventRequest with eventKey ForgeItem. It carries a challenge instance id, a
 * recipe id and a recipe quantity, each added by a chained setter that returns this. BuildResponse
 * wraps the reply in a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_ForgeItem : GSTypedRequest<LogChallengeEventRequest_ForgeItem, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_ForgeItem() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "ForgeItem");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_ForgeItem SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

        public LogChallengeEventRequest_ForgeItem Set_RecipeId( long value )
      	{
          	request.AddNumber("RecipeId", value);
          	return this;
        }
        public LogChallengeEventRequest_ForgeItem Set_RecipeQuantity( long value )
      	{
          	// The quantity is a long sent as a number, and no lower or upper bound is checked
          	// here.
          	request.AddNumber("RecipeQuantity", value);
          	return this;
        }
	}
}
