/*
 * Builds a LogEventRequest whose eventKey is fixed to ChangeAvatar and which carries a numeric
 * AvatarId. BuildResponse returns a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_ChangeAvatar : GSTypedRequest<LogEventRequest_ChangeAvatar, LogEventResponse>
	{
		public LogEventRequest_ChangeAvatar() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "ChangeAvatar");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

        public LogEventRequest_ChangeAvatar Set_AvatarId( long value )
      	{
          	// Sent as a number under AvatarId.
          	request.AddNumber("AvatarId", value);
          	return this;
        }
	}
}
