#if UNITY_EDITOR || UNITY_2017_1_OR_NEWER
#define ANALYTICS_DEBUG_CONNECTION_SUPPORTED
#endif

using UnityEngine;

namespace Ixrero.Analytics.Debugger
{
    [System.Serializable]
    public class DebugServerResponseMessage
    {
        public System.Guid SessionId;
        public int[] SequenceIds;
        public DebugServerResponseError[] Errors;
    }

    [System.Serializable]
    public class DebugServerResponseError
    {
        public int SequenceId;
        public string Error;
    }
}
