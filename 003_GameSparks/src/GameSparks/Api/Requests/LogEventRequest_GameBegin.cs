/*
 * Builds a LogEventRequest with eventKey GameBegin that carries one numeric ArenaId. Its reply is
 * wrapped in a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_GameBegin : GSTypedRequest<LogEventRequest_GameBegin, LogEventResponse>
	{
		public LogEventRequest_GameBegin() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "GameBegin");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

        public LogEventRequest_GameBegin Set_ArenaId( long value )
      	{
          	// Added as a number, and the method returns this.
          	request.AddNumber("ArenaId", value);
          	return this;
        }
	}
}
