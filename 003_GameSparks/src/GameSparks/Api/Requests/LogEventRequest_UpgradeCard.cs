/*
 * Builds a LogEventRequest with eventKey fixed to UpgradeCard; Set_CardId adds the numeric CardId
 * and returns this for chaining, and BuildResponse wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;  
 
namespace GameSparks.Api.Requests
{
	public class LogEventRequest_UpgradeCard : GSTypedRequest<LogEventRequest_UpgradeCard,GameSparks.Api.Responses.LogEventResponse>
	{
        public LogEventRequest_UpgradeCard() : base("LogEventRequest")
        {
        	request.AddString ("eventKey", "UpgradeCard");
        }

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new GameSparks.Api.Responses.LogEventResponse((GSData)response);
        }

        public LogEventRequest_UpgradeCard Set_CardId( long value )
        {
        	request.AddNumber("CardId", value);
        	return this;
        }
	}
}
