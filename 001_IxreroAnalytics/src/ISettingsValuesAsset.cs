/*
 * Abstract base exposing read-only analytics settings: API key, server URL, SKU name and test-mode
 * flag.
 */
using UnityEngine;

namespace Ixrero.Analytics
{
    public abstract class ISettingsValuesAsset
    {
        public abstract string ApiKey { get; }
        public abstract string ServerUrl { get; }
        public abstract string SkuName { get; }
        public abstract bool TestMode { get; }
    }
}
