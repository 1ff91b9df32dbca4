/*
 * Wraps incoming script message data in a typed object: the static constructor registers Create in
 * GSMessage.handlers under its key, and NotifyListeners hands the instance to the single static
 * Listener.
 */
using GameSparks.Core;  

namespace GameSparks.Api.Messages {
	using GameSparks.Api.Responses;

	public class ScriptMessage_AcceptedFriendRequest : ScriptMessage {
		
		public static System.Action<ScriptMessage_AcceptedFriendRequest> Listener;
		
		public ScriptMessage_AcceptedFriendRequest (GameSparks.Core.GSData data) : base(data)
		{
		}
		
		private static ScriptMessage_AcceptedFriendRequest Create (GameSparks.Core.GSData data)
		{
			return new ScriptMessage_AcceptedFriendRequest(data);
		}
		
		/// <summary>
		/// C# runs this once, before the first instance is created or any static member, including
		/// Listener, is touched.
		/// </summary>
		static ScriptMessage_AcceptedFriendRequest()
		{
			GSMessage.handlers.Add(".ScriptMessage_AcceptedFriendRequest", Create);
		}
	
		public override void NotifyListeners()
		{
			// With no listener assigned, the message is dropped without effect.
			if(Listener != null){
				Listener(this);
			}
		}
	}
}
