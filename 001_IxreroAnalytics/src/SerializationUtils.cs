/*
 * Shared reflection flags that select public instance members, plus the timestamp format for UTC
 * values.
 */
using System.Reflection;

namespace Ixrero.Analytics
{
    public class SerializationUtils
    {
        public const BindingFlags AnalyticsBindingFlags = BindingFlags.Instance | BindingFlags.Public;
        public const string utcFormat = "yyyy-MM-dd HH:mm:ss";
    }
}
