#if UNITY_EDITOR || UNITY_2017_1_OR_NEWER
#define ANALYTICS_DEBUG_CONNECTION_SUPPORTED
#endif

using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Ixrero.Analytics.Debugger
{
    struct PendingEditorMessage
    {
        public Guid Type;
        public byte[] Data;
    }

    /// <summary>
    /// Handles messages designed for sending back to the editor only
    /// </summary>
    static class EditorConnection
    {
        static List<PendingEditorMessage> s_pending = new List<PendingEditorMessage>();

        static bool s_ready = false;

        /// <summary>
        /// Only send messages in debug builds
        /// </summary>
        public static bool ShouldSend
        {
            get { return Debug.isDebugBuild; }
        }

        /// <summary>
        /// True if connected to an editor
        /// </summary>
        public static bool IsConnected
        {
            get
            {
#if ANALYTICS_DEBUG_CONNECTION_SUPPORTED
                if (Application.isEditor)
                {
                    return true;
                }
                else
                {
                    return UnityEngine.Networking.PlayerConnection.PlayerConnection.instance.isConnected;
                }
#else
                return false;
#endif
            }
        }

        /// <summary>
        /// True when connected and ready to send messages back to editor; always ready in the editor itself
        /// </summary>
        public static bool IsReady
        {
            get { return IsConnected && (s_ready || Application.isEditor); }
        }

        /// <summary>
        /// Send message back to editor
        /// </summary>
        public static void SendMessage(Guid type, byte[] data)
        {
            if (!ShouldSend)
            {
                return;
            }

            // Try to cache messaged if not ready.
            if (!IsReady)
            {
                AddPendingEvent(type, data);
            }
            else
            {
                FlushPendingEvents();
                if (s_pending.Count > 0)
                {
                    //Continue to add event if we are not done flushing
                    AddPendingEvent(type, data);
                }
                else
                {
                    // Send message now that we are ready and all pending events have been sent
                    SendMessageInternal(type, data);
                }
            }
        }

        /// <summary>
        /// Callback for player connected event in player loop.
        /// </summary>
        public static void OnEditorConnected(int editorId)
        {
            // Let the editor know we are able to recieve messages, do not mark ready until it acknowledges
            SendMessageInternal(DebugMessageGuid.HelloMessageGuid, new byte[1]);
            FlushPendingEvents();
        }

        /// <summary>
        /// Callback for player disconnected in player loop, reset all states.
        /// </summary>
        public static void OnEditorDisconnected(int editorId)
        {
            s_ready = false;
        }

        public static void OnEditorHelloMessage()
        {
            s_ready = true;
        }

        public static void Update()
        {
            if (!ShouldSend)
            {
                return;
            }

            if (!IsConnected)
            {
                return;
            }

            //Keep sending hello until the editor responds. (volatile network state)
            if (!IsReady)
            {
                SendMessageInternal(DebugMessageGuid.HelloMessageGuid, new byte[1]);
                return;
            }

            FlushPendingEvents();
        }

        static void AddPendingEvent(Guid type, byte[] data)
        {
            var message = new PendingEditorMessage();
            message.Type = type;
            message.Data = data;
            s_pending.Add(message);
        }

        static void FlushPendingEvents()
        {
            int numFlushed = 0;
            for (var i=0;i<s_pending.Count;i++)
            {
                if (!IsReady)
                    break;

                numFlushed++;

                var item = s_pending[i];

                SendMessageInternal(item.Type, item.Data);
            }

            s_pending.RemoveRange(0, numFlushed);
        }

        static void SendMessageInternal(Guid type, byte[] data)
        {
            //Sending messages internally in editor is not supported. We do it
            // via internal apis to keep the package hidden.
            if (Application.isEditor)
            {
                //Find via reflection to keep optional
                var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                Type editorConnectionManager = null;
                foreach (var a in assemblies)
                {
                    editorConnectionManager = a.GetType("Ixrero.Analytics.Editor.Debugger.EditorConnectionManager");
                    if (editorConnectionManager != null)
                        break;
                }
                if (editorConnectionManager == null)
                {
                    //Most likely the editor package is not loaded.
                    return;
                }
                editorConnectionManager.InvokeMember("ReceiveFromEditorPlayer",BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Static,null, null, new object[] { type, data });
                return;
            }

#if ANALYTICS_DEBUG_CONNECTION_SUPPORTED
            UnityEngine.Networking.PlayerConnection.PlayerConnection.instance.Send(type, data);
#endif
        }
    }
}
