using System;
using Ixrero.Analytics;

/// <summary>
/// The game's analytics settings, found by name by AnalyticsLoadedSettings. Each value can be set
/// from the environment; the collector's address defaults to the collector on this machine.
/// </summary>
public class SettingsValuesAsset : ISettingsValuesAsset
{
	public override string ApiKey { get { return Setting("ANALYTICS_API_KEY", "game-dev"); } }
	public override string ServerUrl { get { return Setting("ANALYTICS_SERVER_URL", "http://127.0.0.1:5180"); } }
	public override string SkuName { get { return Setting("ANALYTICS_SKU", "game"); } }
	public override bool TestMode { get { return Setting("ANALYTICS_TEST_MODE", "false") == "true"; } }

	static string Setting(string name, string defaultValue)
	{
		return Environment.GetEnvironmentVariable(name) ?? defaultValue;
	}
}
