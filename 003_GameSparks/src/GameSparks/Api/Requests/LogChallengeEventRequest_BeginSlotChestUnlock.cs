/*
 * Builds a LogChallengeEventRequest that always carries eventKey BeginSlotChestUnlock. The
 * challenge instance id and slot index are added through chained setters that return this. The
 * reply is wrapped in a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_BeginSlotChestUnlock : GSTypedRequest<LogChallengeEventRequest_BeginSlotChestUnlock, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_BeginSlotChestUnlock() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "BeginSlotChestUnlock");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_BeginSlotChestUnlock SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

        public LogChallengeEventRequest_BeginSlotChestUnlock Set_SlotIndex( long value )
      	{
          	// AddNumber sends the slot index as a number, not text; nothing here checks its range.
          	request.AddNumber("SlotIndex", value);
          	return this;
        }
	}
}
