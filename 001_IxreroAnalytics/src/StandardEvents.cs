/*
 * Defines the built-in event payloads, each tagged with an AnalyticEventType name and version 1,
 * and public helpers that fill the revenue payloads and pass them to AnalyticsService.Emit. These
 * classes sit in the core assembly, so FindEventTypes picks them up, and a custom event that
 * reuses one of these names with version 1 fails the duplicate check.
 */
using System;

namespace Ixrero.Analytics
{
    [Serializable]
    [AnalyticEventType("SessionStart", 1)]
    class SessionStart
    {
        public string device_model;
        public string operating_system;
        public string game_sku;
        public string game_version;
        public int system_memory;
        public int graphics_memory;
        public string display_resolution;
        public int processor_count;
        public int processor_frequency;
        public string processor_type;
    }

    /// <summary>
    /// Has no fields, so only its attribute name and version identify it.
    /// </summary>
    [Serializable]
    [AnalyticEventType("Install", 1)]
    class Install
    {
    }

    [Serializable]
    [AnalyticEventType("SessionHeartbeat", 1)]
    class SessionHeartbeat
    {
    }

    [Serializable]
    [AnalyticEventType("Background", 1)]
    class Background
    {
    }

    [Serializable]
    [AnalyticEventType("Foreground", 1)]
    class Foreground
    {
    }

    [Serializable]
    [AnalyticEventType("Tracking", 1)]
    class Tracking
    {
        public string advertising_id;
        public string user_id;
    }

    [Serializable]
    [AnalyticEventType("RevenueIAP", 1)]
    class RevenueIAP
    {
        public float local_value;
        public string currency_code;
        public string receipt_info;
        public string storefront;
    }

    [Serializable]
    [AnalyticEventType("RevenueAd", 1)]
    class RevenueAd
    {
        public string network;
        public string ad_type;
        public string placement;
    }

    /// <summary>
    /// Only the revenue events have public helpers, while the payload classes themselves are
    /// internal.
    /// </summary>
    public static class StandardEvents
    {
        /// <summary>
        /// Each camelCase parameter is copied into the matching snake_case field as given, with no
        /// checks here before Emit.
        /// </summary>
        public static void RevenueIAP(float localValue, string currencyCode, string receiptInfo, string storeFront)
        {
            AnalyticsService.Emit(new RevenueIAP() {
                local_value = localValue,
                currency_code = currencyCode,
                receipt_info = receiptInfo,
                storefront = storeFront
            });
        }

        public static void RevenueAd(string network, string adType, string placement)
        {
            AnalyticsService.Emit(new RevenueAd()
            {
                network = network,
                ad_type = adType,
                placement = placement
            });
        }
    }
}
