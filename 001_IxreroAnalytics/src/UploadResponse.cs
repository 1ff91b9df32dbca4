/*
 * Serializable shapes for an upload reply: a count of valid lines and a list of invalid ones with
 * their error and line number. Also holds per-event session and sequence metadata for debugging.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Debugger = Ixrero.Analytics.Debugger;

namespace Ixrero.Analytics
{
    // @cond DOXYGEN_SKIP
    [Serializable]
    struct APIResponseObject
    {
        public List<InvalidResponse> invalid;
        public int valid;
    }

    [Serializable]
    struct InvalidResponse
    {
        public string error;
        public int line;
    }

    [Serializable]
    struct DebugEventMetadata
    {
        public string session_id;
        public int sequence;
    }
    // @endcond
}
