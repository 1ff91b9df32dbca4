// Stand-in for Fabric's Crashlytics and Answers (namespaces Fabric.Crashlytics and Fabric.Answers),
// as the backend, connection and config code report to them: Crashlytics.SetUserIdentifier,
// SetKeyValue, RecordCustomException(name, reason, stackTrace) and Answers.LogCustom(name[, attributes]).
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Fabric.Crashlytics
{
	/// <summary>Crash reporting with no service behind it: each call is logged.</summary>
	public static class Crashlytics
	{
		public static void SetUserIdentifier(string identifier)
		{
			UnityEngine.Debug.Log("[Crashlytics] SetUserIdentifier(" + identifier + ")");
		}

		public static void SetKeyValue(string key, string value)
		{
			UnityEngine.Debug.Log("[Crashlytics] SetKeyValue(" + key + ", " + value + ")");
		}

		public static void RecordCustomException(string name, string reason, StackTrace stackTrace)
		{
			int frames = stackTrace == null ? 0 : stackTrace.FrameCount;
			UnityEngine.Debug.Log("[Crashlytics] RecordCustomException " + name + ": " + reason + " (" + frames + " frames)");
		}
	}
}

namespace Fabric.Answers
{
	/// <summary>Event analytics with no service behind it: each event is logged.</summary>
	public static class Answers
	{
		public static void LogCustom(string eventName, Dictionary<string, object> customAttributes = null)
		{
			string attributes = customAttributes == null || customAttributes.Count == 0 ? "" : " {" + string.Join(", ", customAttributes.Select(kv => kv.Key + "=" + kv.Value)) + "}";
			UnityEngine.Debug.Log("[Answers] " + eventName + attributes);
		}
	}
}
