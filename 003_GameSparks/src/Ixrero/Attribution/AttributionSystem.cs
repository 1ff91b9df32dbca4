using System.Collections;
using UnityEngine;
using Ixrero.Base;
using Ixrero.Analytics;

namespace Ixrero.Attribution
{
    internal class AttributionSystem : MonoBehaviour
    {
        private void Awake()
        {
            // Needs a TextAsset named AppsflyerConfig in a Resources folder; without it the next
            // line throws.
            TextAsset configTextFile = Resources.Load<TextAsset>("AppsflyerConfig");
            Config config = JsonUtility.FromJson<Config>(configTextFile.text);
            // The text is already parsed, so the asset can be unloaded.
            Resources.UnloadAsset(configTextFile);
            // Ties attribution data to the install id used by AnalyticsService.
            AppsFlyer.setCustomerUserID(Ixrero.Analytics.AnalyticsService.InstallId.ToString());
            AppsFlyer.setIsDebug(Debug.isDebugBuild);
            // The second argument names the GameObject that receives the SDK's callback messages.
            AppsFlyer.init(config.appKey, "AppsFlyerTrackerCallbacks");
            AppsFlyer.setAppID(config.androidAppId);
            AppsFlyer.getConversionData();
            StartCoroutine(EmitAppsflyerIdEvent());
        }

        //try to get AppsFlyer uid 10 seconds later after appsflyer SDK initialization
        private IEnumerator EmitAppsflyerIdEvent()
        {
            //subject appsflyer sdk restriction
            //it unable to get appsflyerid immediately after app install or reinstall
            //however, it is still able to fetch cached appsflyerid in most runs, so we try to read uid in all runs
            yield return new WaitForSeconds(10.0f);
            AppsFlyer.getAppsFlyerId();
            yield return null;
        }

        private IEnumerator SetupUninstallTracker()
        {
            yield return null;
        }

        /// <summary>
        /// JsonUtility maps by field name, so these must match the JSON keys; missing keys stay
        /// empty.
        /// </summary>
        private class Config
        {
            public string appKey = string.Empty;
            public string iosAppId = string.Empty;
            public string androidAppId = string.Empty;
        }
    }
}
