/*
 * Builds a LogEventRequest with eventKey ForgeItem that carries a numeric recipe id and quantity.
 * Both are set by chained setters, and the reply becomes a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_ForgeItem : GSTypedRequest<LogEventRequest_ForgeItem, LogEventResponse>
	{
		public LogEventRequest_ForgeItem() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "ForgeItem");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

        public LogEventRequest_ForgeItem Set_RecipeId( long value )
      	{
          	request.AddNumber("RecipeId", value);
          	return this;
        }
        public LogEventRequest_ForgeItem Set_RecipeQuantity( long value )
      	{
          	// The quantity is sent as a number with no range check here.
          	request.AddNumber("RecipeQuantity", value);
          	return this;
        }
	}
}
