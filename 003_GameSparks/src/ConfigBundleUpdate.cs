/*
 * Wraps the hash and short code of a config bundle read from GameSparks data, remembers the latest
 * one in s_Latest, and lets it announce itself to subscribers of a static event.
 */
using GameSparks.Core;

public class ConfigBundleUpdate
{
    public delegate void ConfigBundleUpdated(ConfigBundleUpdate update);

    public static ConfigBundleUpdate s_Latest;

    public string m_Hash;
    public string m_ShortCode;

    public static event ConfigBundleUpdated OnConfigBundleUpdated;

    public static ConfigBundleUpdate FromGameSparks(GSData data)
    {
        ConfigBundleUpdate configBundle = new ConfigBundleUpdate();

        configBundle.m_Hash = data.GetString("hash");
        configBundle.m_ShortCode = data.GetString("short_code");

        // Every parse overwrites s_Latest.
        s_Latest = configBundle;

        return configBundle;
    }

    public void InvokeUpdatedEvent()
    {
        if (OnConfigBundleUpdated != null)
        {
            OnConfigBundleUpdated(this);
        }
    }
}
