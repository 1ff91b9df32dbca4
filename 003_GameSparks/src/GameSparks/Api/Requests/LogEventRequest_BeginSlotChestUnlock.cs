/*
 * Builds a LogEventRequest with eventKey BeginSlotChestUnlock and a numeric SlotIndex. It has no
 * challenge instance setter, and its reply becomes a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_BeginSlotChestUnlock : GSTypedRequest<LogEventRequest_BeginSlotChestUnlock, LogEventResponse>
	{
		public LogEventRequest_BeginSlotChestUnlock() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "BeginSlotChestUnlock");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

        public LogEventRequest_BeginSlotChestUnlock Set_SlotIndex( long value )
      	{
          	// The index is added as a number, and the method returns this.
          	request.AddNumber("SlotIndex", value);
          	return this;
        }
	}
}
