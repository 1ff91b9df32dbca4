/*
 * Builds a LogEventRequest whose only field is eventKey, fixed to GetNews, and wraps the server
 * reply as a LogEventResponse.
 */
using GameSparks.Core;  
 
namespace GameSparks.Api.Requests
{
	public class LogEventRequest_GetNews : GSTypedRequest<LogEventRequest_GetNews,GameSparks.Api.Responses.LogEventResponse>
	{
        public LogEventRequest_GetNews() : base("LogEventRequest")
        {
        	request.AddString ("eventKey", "GetNews");
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new GameSparks.Api.Responses.LogEventResponse((GSData)response);
        }
	}
}
