/*
 * Resolves the optional per-platform implementations once, when the class is first used. On
 * Android or iOS it loads the matching platform assembly by name and creates its PlatformSpecific
 * type through reflection; on every other platform the property is null. Callers must check for
 * null, and a load failure inside these initializers surfaces as a TypeInitializationException.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Ixrero.Analytics.Platform
{
    static class PlatformSpecific
    {
        // @cond HEADERS_SKIP

        private static IPlatformSpecific_Android CreateAndroidPlatform()
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return null;
            }
            return (IPlatformSpecific_Android)Activator.CreateInstance(Assembly.Load("Ixrero.Analytics.Android").GetType("Ixrero.Analytics.Android.PlatformSpecific"));
        }
        public static IPlatformSpecific_Android Android { get; private set; } = CreateAndroidPlatform();

        private static IPlatformSpecific_iOS CreateIOSPlatform()
        {
            if (Application.platform != RuntimePlatform.IPhonePlayer)
            {
                return null;
            }
            return (IPlatformSpecific_iOS)Activator.CreateInstance(Assembly.Load("Ixrero.Analytics.iOS").GetType("Ixrero.Analytics.iOS.PlatformSpecific"));
        }
        public static IPlatformSpecific_iOS iOS{ get; private set; } = CreateIOSPlatform();

                // @endcond
    }
}
