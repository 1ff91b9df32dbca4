// Stand-in for the AppsFlyer attribution SDK (global class AppsFlyer), as AttributionSystem calls
// it: setCustomerUserID, setIsDebug, init(devKey, callbackObjectName), setAppID, getConversionData
// and getAppsFlyerId.
using UnityEngine;

/// <summary>
/// Install attribution with no service behind it: each call is logged, and the attribution
/// callbacks (sent to the named callback object) never fire. getAppsFlyerId answers empty: no id
/// was ever issued.
/// </summary>
public static class AppsFlyer
{
	public static void setCustomerUserID(string id)
	{
		Debug.Log("[AppsFlyer] setCustomerUserID(" + id + ")");
	}

	public static void setIsDebug(bool shouldEnable)
	{
		Debug.Log("[AppsFlyer] setIsDebug(" + (shouldEnable ? "true" : "false") + ")");
	}

	public static void init(string devKey, string callbackObject)
	{
		Debug.Log("[AppsFlyer] init(key of " + (devKey ?? "").Length + " characters, callbacks to '" + callbackObject + "'): no attribution service, no callbacks");
	}

	public static void setAppID(string appId)
	{
		Debug.Log("[AppsFlyer] setAppID(" + appId + ")");
	}

	public static void getConversionData()
	{
		Debug.Log("[AppsFlyer] getConversionData: no conversion data");
	}

	public static string getAppsFlyerId()
	{
		Debug.Log("[AppsFlyer] getAppsFlyerId: none");
		return string.Empty;
	}
}
