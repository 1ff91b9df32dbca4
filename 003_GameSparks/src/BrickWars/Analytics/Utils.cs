/*
 * Two static helpers for analytics: one turns an upper-camel-case name into lower case with
 * underscores, and the other maps Unity's network reachability state to a short label.
 */
using UnityEngine;

namespace BrickWars.Analytics
{
    public class Utils
    {
        /// <summary>
        /// Converts something like "LiquidDepth" to "liquid_depth"
        /// </summary>
        public static string UpperCamelToUnderscores(string str)
        {
            string ret = string.Empty;

            foreach (char c in str)
            {
                if (char.IsUpper(c))
                {
                    // An underscore goes before every capital except one at the very start, so
                    // "LiquidDepth" becomes "liquid_depth" and "ABC" becomes "a_b_c". An empty
                    // input returns an empty string.
                    if (ret != string.Empty) ret += "_";
                    ret += char.ToLower(c);
                }
                else
                {
                    ret += c;
                }
            }

            return ret;
        }

        //semantic shorthand
        public static string GetNetworkConnectivity()
        {
            switch (Application.internetReachability)
            {
                case NetworkReachability.NotReachable:
                    return "none";
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    return "mobile";
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    return "wifi";
            }

            // Any reachability value other than the three handled above gives "unknown".
            return "unknown";
        }
    }
}
