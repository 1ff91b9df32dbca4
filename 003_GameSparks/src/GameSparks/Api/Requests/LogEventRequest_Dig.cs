/*
 * Builds a LogEventRequest with eventKey Dig, carrying numeric X and Y coordinates added by
 * chained setters. The reply is wrapped in a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_Dig : GSTypedRequest<LogEventRequest_Dig, LogEventResponse>
	{
		public LogEventRequest_Dig() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "Dig");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

        public LogEventRequest_Dig Set_XCoordinate( long value )
      	{
          	// Each coordinate is its own key, so either one can be set without the other.
          	request.AddNumber("XCoordinate", value);
          	return this;
        }
        public LogEventRequest_Dig Set_YCoordinate( long value )
      	{
          	request.AddNumber("YCoordinate", value);
          	return this;
        }
	}
}
