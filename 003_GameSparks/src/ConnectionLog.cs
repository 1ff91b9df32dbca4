/*
 * Keeps a timestamped text log of connection events in the app's persistent data folder. Awake
 * creates or overwrites connection_0.txt, writes build and data version headers, and sets
 * AutoFlush so each line reaches disk without an explicit flush; if creation or the header writes
 * throw, the writer is closed and dropped. Msg does nothing outside play mode or when there is no
 * instance or file, and can echo lines to the Unity console.
 */
using System;
using System.IO;
using UnityEngine;

public class ConnectionLog : MonoBehaviour
{
	static MonoBehaviourSingleton<ConnectionLog> s_Instance = new MonoBehaviourSingleton<ConnectionLog> ();

	StreamWriter m_FileStream;

	void Awake()
	{
		string filename = string.Empty; 
		filename = string.Format( "{0}/connection_0.txt" , Application.persistentDataPath );

		try
		{
			m_FileStream = File.CreateText( filename );

			if( m_FileStream != null )
			{
				m_FileStream.AutoFlush = true;
				m_FileStream.WriteLine( "Version: " + GlobalConfig.Instance.Version.BuildNumber );
				m_FileStream.WriteLine( "Data: " + GlobalConfig.Instance.Version.DataVersion );
			}
		}
		catch( Exception )
		{
			if( m_FileStream != null )
			{
				m_FileStream.Close();
				m_FileStream = null;
			}
		}
	}

	void OnDestroy()
	{
		if( m_FileStream != null )
		{
			m_FileStream.Close();
			m_FileStream = null;
		}
	}

	public static void Msg( string text, bool forceConsoleEcho = false )
	{
		if( !Application.isPlaying )
		{
			return;
		}

		ConnectionLog log = s_Instance.GetSingletonInstance();

		if( log == null || log.m_FileStream == null )
		{
			return;
		}

		var time = DateTime.Now;
		// Day comes before month and the hour is not zero-padded, e.g. 4 March at 09:05:07.042
		// gives "04/03 9:05:07.042".
		string timestamp = string.Format( "{0:00}/{1:00} {2}:{3:00}:{4:00}.{5:000}" 
			, time.Day, time.Month
			, time.Hour, time.Minute, time.Second, time.Millisecond
		);

		var message = string.Format( "{0}) {1}", timestamp, text );

		if( GlobalConfig.Instance.m_DebugParams.m_EchoConnectionLogToConsole || forceConsoleEcho )
		{
			Debug.Log( "[Connection] " + message );
		}

		log.m_FileStream.WriteLine( message );
	}

}
