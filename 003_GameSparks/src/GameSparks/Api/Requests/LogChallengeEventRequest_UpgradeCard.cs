/*
 * Builds a LogChallengeEventRequest with eventKey fixed to UpgradeCard; callers chain
 * SetChallengeInstanceId and Set_CardId to add named fields to request, and BuildResponse wraps
 * the server reply as a LogChallengeEventResponse.
 */
using GameSparks.Core;  
 
namespace GameSparks.Api.Requests
{
	public class LogChallengeEventRequest_UpgradeCard : GSTypedRequest<LogChallengeEventRequest_UpgradeCard,GameSparks.Api.Responses.LogChallengeEventResponse>
	{
        public LogChallengeEventRequest_UpgradeCard() : base("LogChallengeEventRequest")
        {
        	request.AddString ("eventKey", "UpgradeCard");
        }

		public LogChallengeEventRequest_UpgradeCard SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

        protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new GameSparks.Api.Responses.LogChallengeEventResponse((GSData)response);
        }

		public LogChallengeEventRequest_UpgradeCard Set_CardId( long value )
		{
			// CardId is stored as a number, unlike the string challengeInstanceId and eventKey.
			request.AddNumber("CardId", value);
			return this;
		}
	}
}
