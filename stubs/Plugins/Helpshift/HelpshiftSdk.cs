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
	/// The SDK with no support service behind it: each call is logged and nothing else happens.
	/// There is no FAQ or conversation screen, and the unread count callback
	/// (didReceiveUnreadMessagesCount) never comes.
	/// </summary>
	public class HelpshiftSdk
	{
		static readonly HelpshiftSdk s_Instance = new HelpshiftSdk();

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
		}

		public void requestUnreadMessagesCount(bool isAsync)
		{
			Debug.Log("[Helpshift] requestUnreadMessagesCount(" + (isAsync ? "true" : "false") + "): no support service, no answer");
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
