/*
 * Runs the analytics service from Unity's player loop and declares the attributes that mark event
 * types and field validators. A component on the service's object forwards Update, LateUpdate,
 * quit and pause callbacks into AnalyticsService. When the editor debug connection is set to send,
 * it also routes editor connect, disconnect and hello messages to Debugger.EditorConnection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking.PlayerConnection;

namespace Ixrero.Analytics
{
    internal class AnalyticsGameObjectComponent : MonoBehaviour
    {
        void Awake()
        {
            // Editor callbacks are registered once, in Awake, and only when the debug connection
            // is set to send.
            if(Debugger.EditorConnection.ShouldSend)
            {
                PlayerConnection.instance.RegisterConnection(OnEditorConnected);
                PlayerConnection.instance.RegisterDisconnection(OnEditorDisconnected);
                PlayerConnection.instance.Register(Debugger.DebugMessageGuid.HelloMessageGuid, OnHelloMessageReceived);
            }
        }

        void Update()
        {
            AnalyticsService.Update();
            Debugger.EditorConnection.Update();
        }

        void LateUpdate()
        {
            AnalyticsService.LateUpdate();
        }

        void OnApplicationQuit()
        {
            AnalyticsService.Shutdown();
        }
		

        void OnEditorConnected(int editorId)
        {
            Debugger.EditorConnection.OnEditorConnected(editorId);
        }

        void OnEditorDisconnected(int editorId)
        {
            Debugger.EditorConnection.OnEditorDisconnected(editorId);
        }

        void OnHelloMessageReceived(MessageEventArgs msg)
        {
            Debugger.EditorConnection.OnEditorHelloMessage();
        }

        void OnApplicationPause(bool isPaused)
		{
			if ( isPaused )
			{
                AnalyticsService.OnBackgrounded();
                m_backgrounded = true;
				return;
			}

            // An unpause with no recorded pause returns early, so OnForegrounded, which restarts
            // the event processor, runs only after OnBackgrounded has stopped it.
            if ( !m_backgrounded)
			{
                return;
			}

            AnalyticsService.OnForegrounded();
            m_backgrounded = false;

		}

        private bool m_backgrounded;

	}

    /// <summary>
    /// Marks a class or struct as an analytics event. AnalyticsService.IsEventType checks for it
    /// before queueing, and the processor reads Name and Version for its error logs.
    /// </summary>
    [AttributeUsage( AttributeTargets.Struct | AttributeTargets.Class )]
    public class AnalyticEventTypeAttribute : Attribute
    {
        private		string		m_name;
        private		uint		m_version;

        public string Name
        {
            get {
                return m_name;
            }
        }

        public uint Version
        {
            get {
                return m_version;
            }
        }

        public AnalyticEventTypeAttribute(string name, uint version)
        {
            m_name = name;
            m_version = version;
        }
    }

    [AttributeUsage( AttributeTargets.Field )]
    public abstract class AnalyticsValidatorAttribute : Attribute
    {
        public abstract void Validate( object obj );

        public abstract Dictionary<string, object> GenerateAttributeSchema( Type type = null );
    }
}
