/*
 * Finds and creates the settings object on first access by scanning loaded assemblies for a type
 * named SettingsValuesAsset, then caches it. The API key is masked in the log line, and a failed
 * lookup is logged and yields null.
 */
using UnityEngine;

namespace Ixrero.Analytics
{
    public static class AnalyticsLoadedSettings
    {
        private static ISettingsValuesAsset s_settings;

        public static ISettingsValuesAsset Settings
        {
            get
            {
                // Only a non-null result is cached, so after a failed lookup every access repeats
                // the assembly scan.
                if ( s_settings == null )
                {
                    s_settings = GetSettingsInstance();
                    if ( s_settings != null )
                    {
                        Debug.LogFormat( "ApiKey: {0}\n SkuName: {1}\n ServerUrl: {2}", string.IsNullOrEmpty( s_settings.ApiKey ) ? "" : "****", s_settings.SkuName, s_settings.ServerUrl );
                    }
                }

                return s_settings;
            }
        }

        static ISettingsValuesAsset GetSettingsInstance()
        {
            try
            {
                System.Type settingsType = null;

                System.Reflection.Assembly[] assemblies = System.AppDomain.CurrentDomain.GetAssemblies();

                for ( int i = 0; i < assemblies.Length; i++ )
                {
                    bool foundType = false;

                    foreach ( var type in assemblies[i].GetTypes() )
                    {
                        if ( type.Name != "SettingsValuesAsset" )
                            continue;

                        settingsType = type;
                        foundType = true;
                        break;
                    }

                    if ( foundType )
                        break;
                }
                
                // If no assembly holds the type, settingsType is still null here and
                // CreateInstance throws. The catch below logs that and null is returned; the cast
                // throws the same way if the type does not implement ISettingsValuesAsset.
                return (ISettingsValuesAsset) System.Activator.CreateInstance( settingsType );
            } 
            catch( System.Exception e )
            {
                Debug.LogError( e );
            }

            return null;
        }
    }
}
