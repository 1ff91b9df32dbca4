/*
 * Builds a LogEventRequest with eventKey ChangeDeck. Chained setters add a numeric selected deck
 * index and a nested Decks object, and the reply is wrapped in a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_ChangeDeck : GSTypedRequest<LogEventRequest_ChangeDeck, LogEventResponse>
	{
		public LogEventRequest_ChangeDeck() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "ChangeDeck");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

        public LogEventRequest_ChangeDeck Set_SelectedDeckIndex( long value )
      	{
          	request.AddNumber("SelectedDeckIndex", value);
          	return this;
        }
        public LogEventRequest_ChangeDeck Set_Decks( GSData value )
      	{
          	// The GSData is attached as one nested object through AddObject.
          	request.AddObject("Decks", value);
          	return this;
        }
	}
}
