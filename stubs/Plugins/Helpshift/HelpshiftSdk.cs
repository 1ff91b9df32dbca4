// Stand-in for the Helpshift support SDK (namespace Helpshift), as HelpshiftManager and the backend
// call it: HelpshiftSdk.getInstance(), install(), registerDelegates(), showFAQs(),
// showConversation(config), requestUnreadMessagesCount(isAsync), setNameAndEmail(name, email),
// updateMetaData(meta).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Helpshift
{
	/// <summary>
	/// The SDK with no support service behind it: each call is logged. There is no FAQ or
	/// conversation screen. An unread count request is answered on the next frame, as the SDK's
	/// callback to the "HelpshiftManager" object (didReceiveUnreadMessagesCount), with the replies
	/// the support team sent (AddReply, from the host) since the conversation was last shown: 0
	/// while nobody answers.
	/// </summary>
	public class HelpshiftSdk
	{
		static readonly HelpshiftSdk s_Instance = new HelpshiftSdk();
		int m_Unread;

		/// <summary>A reply from the support team arrives (the host's stand-in for the service).</summary>
		internal void AddReply() { m_Unread++; }

		HelpshiftSdk()
		{
		}

		public static HelpshiftSdk getInstance()
		{
			return s_Instance;
		}

		public void install()
		{
			Debug.Log("[Helpshift] install");
		}

		public void registerDelegates()
		{
			Debug.Log("[Helpshift] registerDelegates");
		}

		public void showFAQs()
		{
			Debug.Log("[Helpshift] showFAQs: no support screen on this device");
		}

		public void showConversation(Dictionary<string, object> configMap)
		{
			Debug.Log("[Helpshift] showConversation(" + Describe(configMap) + "): no support screen on this device");
			m_Unread = 0;
		}

		public void requestUnreadMessagesCount(bool isAsync)
		{
			Debug.Log("[Helpshift] requestUnreadMessagesCount(" + (isAsync ? "true" : "false") + "): " + m_Unread);
			string count = m_Unread.ToString();
			EngineLoop.Post(() => GameObject.Find("HelpshiftManager")?.SendMessage("didReceiveUnreadMessagesCount", count, SendMessageOptions.DontRequireReceiver));
		}

		public void setNameAndEmail(string userName, string email)
		{
			Debug.Log("[Helpshift] setNameAndEmail(" + userName + ", " + email + ")");
		}

		public void updateMetaData(Dictionary<string, object> metaData)
		{
			Debug.Log("[Helpshift] updateMetaData(" + Describe(metaData) + ")");
		}

		static string Describe(Dictionary<string, object> map)
		{
			return map == null ? "" : string.Join(", ", map.Select(kv => kv.Key + "=" + kv.Value));
		}
	}
}
