using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Ixrero.Analytics
{
	/// <summary>
	/// Stamps events with session, install and sequence data and hands them to the background
	/// processor, which writes them to disk.
	/// </summary>
	public static class AnalyticsService
	{
		private const string SceneName          = "IxreroAnalyticsScene";
		private const string GameObjectName     = "AnalyticsService";

        private const float SessionHeartbeatFrequency = 10;  // 10 Seconds
        private const float TrackingEventFrequency    = 1;   // 1 Second

		static Dictionary< Type, bool > 	m_eventTypes         = new Dictionary< Type, bool >();

		static GameObject                   m_gameObject         = null;
		static Scene                        m_scene;

		static EventProcessor               m_eventProcessor       = null;
        static EventEmitter                 m_emitter   = null;

		static HashSet< string >            m_directories            = new HashSet< string >();
		static string	                    m_noBackupDirectory      = "";

        static float                        m_lastHeartbeatTime      = 0;

		static Tracking                     m_trackingEvt            = new Tracking();
		static bool                         m_trackingEvtDirty       = false;
		static float                        m_lastTrackingEventTime  = 0;

		static bool m_installedThisSession = false;

		public static Guid 	SessionId 				{ get; private set; } = Guid.NewGuid();

		/// <summary>
		/// Reading this can set m_installedThisSession, so it must be initialised before Initialise
		/// reads that flag.
		/// </summary>
		public static Guid 	InstallId 				{ get; private set; } = GetOrGenerateInstallId();

		public static int 	SequenceCounter 		{ get; private set; } = 0;

		public static int   ForegroundSequenceId 	{ get; private set; } = 0;

		/// <summary>
		/// Captured once at startup. A time zone change while running is not reflected.
		/// </summary>
		public static string UtcOffset              { get; private set; } = FormatUtcOffset( TimeZone.CurrentTimeZone.GetUtcOffset( DateTime.Now ) );

        
        /// <summary>
        /// Runs before the first scene loads, so events can be emitted from the first frame.
        /// </summary>
        [RuntimeInitializeOnLoadMethod( RuntimeInitializeLoadType.BeforeSceneLoad )]
        private static void Initialise()
        {
			// move any event files left in the { uploading } directory back to the { pending } directory
			try
			{
				// Files left in uploading by a run that ended mid-send are returned to pending so
				// they get sent again. Each move fails independently.
				foreach ( string file in System.IO.Directory.GetFiles( GetDirectory( "uploading" ) ) )
				{
					try
					{
						System.IO.File.Move( file, System.IO.Path.Combine( GetDirectory( "pending" ), System.IO.Path.GetFileName( file ) ) );
					}
					catch ( Exception e ) 
					{
						Debug.LogException( e );
					}
				}
			}
			catch ( Exception e ) 
			{
				Debug.LogException( e );
			}

			// start the event processor
			m_eventProcessor = new EventProcessor( GetDirectory( "processing" ), GetDirectory( "pending" ) );
			m_eventProcessor.Start();

			// if we successfully installed this session, write install event
			if ( m_installedThisSession )
			{
				// Emitted before the session start event, so it takes a lower sequence number.
				Emit< Install >( new Install() );
			}

			// create session start event
			EmitSessionStartEvent();

			// add scene load callback to make sure persistent scene is loaded
			SceneManager.sceneLoaded += OnSceneLoaded;

			// create the persistent scene
			CreateScene();
        }

		static void CreateScene()
		{
			// create the persistent scene
			m_scene = SceneManager.CreateScene( SceneName );

            m_gameObject = new GameObject( GameObjectName );
            m_gameObject.AddComponent<AnalyticsGameObjectComponent>();

			// start the emitter
			m_emitter = m_gameObject.AddComponent<EventEmitter>();
			m_emitter.SetCacheDirectory( GetDirectory( "pending" ), GetDirectory( "uploading" ) );

            SceneManager.MoveGameObjectToScene( m_gameObject, m_scene );
		}

		/// <summary>
		/// Unity unloads scenes on a single-mode load, which would take the emitter with them, so
		/// the service scene is created again.
		/// </summary>
		static void OnSceneLoaded( Scene scene, LoadSceneMode mode )
		{
			// don't care about our scene
			if ( scene.name == SceneName )
			{
				return;
			}

			// if our scene is not loaded, load it
			if ( !m_scene.isLoaded )
			{
				CreateScene();
			}
		}

		/// <summary>
		/// Returns false and drops the event when the install id is empty or T lacks
		/// AnalyticEventTypeAttribute. Throws if called before Initialise.
		/// </summary>
		public static bool Emit< T >( T eventInfo )
		{
			// validate install id
			if ( InstallId == Guid.Empty )
			{
				Debug.Log( "Invalid install id. Aborting event emission." );
				return false;
			}

			// make sure we are initialised
			if ( m_eventProcessor == null )
			{
				throw new Exception( "Analytics Service not ready." );
			}

			// check the type is an event
			if ( !IsEventType( typeof( T ) ) )
			{
				return false;
			}

			// create the data structure
			var eventData = new EventData< T >()
			{
				session_id 				= SessionId,
				sequence 				= SequenceCounter++,
				foreground_sequence_id  = ForegroundSequenceId,
				install_id 				= InstallId,
				client_utc 				= DateTime.UtcNow,
				client_utc_offset       = UtcOffset,
				event_info 				= DeepClone.Clone( eventInfo )	// this make a deep clone of the event so it can't be modifire later
			};

			// send the event to the editor connection (if it exists)
			if ( Debugger.EditorConnection.ShouldSend )
			{
				try
				{
					var debugEvent = new Debugger.DebugEventMessage< T >
					{
						event_data = eventData,
						stack_trace = System.Environment.StackTrace
					};

					var raw = EventSerializer.Serialize( debugEvent );
					Debugger.EditorConnection.SendMessage( Debugger.DebugMessageGuid.EventEmittedGuid, raw );
				}
				catch(System.Exception e)
				{
					Debug.LogError( "IxreroAnalytics::Failed to send event to editor: " + e );
				}
			}
			
			// enqueue event
			m_eventProcessor.Enqueue( eventData );

			return true;
		}

        /// <summary>
        /// Called every frame. It sends a heartbeat every 10 s and sends tracking changes at most
        /// once a second.
        /// </summary>
        internal static void Update()
        {
            if (Time.time >= m_lastHeartbeatTime + SessionHeartbeatFrequency)
            {
                // Emit heartbeat
                Emit<SessionHeartbeat>(new SessionHeartbeat());

                // Reset last time
                m_lastHeartbeatTime = Time.time;
            }

            if (m_trackingEvtDirty && Time.time >= m_lastTrackingEventTime + TrackingEventFrequency)
            {
                // Emit the changed tracking info
                Emit<Tracking>(m_trackingEvt);
                // Several changes within the one-second window are merged into a single Tracking
                // event.
                m_trackingEvtDirty = false;

                // Reset last time
                m_lastTrackingEventTime = Time.time;
            }
        }

        /// <summary>
        /// The event is queued before Stop, and Stop joins the thread, so the Background event is
        /// written before the platform upload begins.
        /// </summary>
        internal static void OnBackgrounded()
        {
            // emit session end
            Emit< Background >( new Background() );

            // stop processing events (writing to file)
            m_eventProcessor.Stop();
            m_emitter.OnBackgrounded();
        }

        internal static void OnForegrounded()
		{
			// restart event processing (writing to file)
			m_eventProcessor.Start();
            m_emitter.OnForegrounded();

            // generate foreground id and increment sequence counter
            ForegroundSequenceId = SequenceCounter;
            Emit< Foreground >( new Foreground() );
            
        }

        internal static void Shutdown()
        {
			m_eventProcessor.Stop();
        }
		
        internal static void LateUpdate()
        {
			// run after update so buffering will
			// already have been done and then this
			// can be validated and processed
			m_eventProcessor.TriggerRun();
        }

		/// <summary>
		/// Results, including negative ones, are cached per type. The dictionary has no lock, so
		/// callers must stay on the main thread.
		/// </summary>
		internal static bool IsEventType( Type type )
		{
			bool result = false;
			if ( m_eventTypes.TryGetValue( type, out result ) )
			{
				return result;
			}

			object[] attributes = type.GetCustomAttributes( typeof( AnalyticEventTypeAttribute ), false );
			if ( attributes.Length > 0 )
			{
				result = true;
			}

			// whatever the answer is, cache it to save calls to Type.GetCustomAttributes
			m_eventTypes.Add( type, result );

			return result;
		}

		/// <summary>
		/// Creates the folder on first use and caches the path so later calls skip the disk check.
		/// </summary>
		internal static string GetDirectory( string name )
		{
			string dir = System.IO.Path.Combine( GetNoBackupDirectory(), name );
			if ( !m_directories.Contains( dir ) )
			{
				if ( !System.IO.Directory.Exists( dir ) )
				{
					System.IO.Directory.CreateDirectory( dir );
				}

				m_directories.Add( dir );
			}

			return dir;
		}

		/// <summary>
		/// Computed once. The first non-empty value is kept for the life of the process.
		/// </summary>
		internal static string GetNoBackupDirectory()
		{
			// return if we already have the path
			if ( m_noBackupDirectory != "" )
			{
				return m_noBackupDirectory;
			}

			// we need to lock potentially here to prevent unity's timer thread from raceing
			lock( m_noBackupDirectory )
			{
				// create the no backup directory path
				string noBackupDir;
				switch ( Application.platform )
				{
					case RuntimePlatform.IPhonePlayer:
						noBackupDir = System.IO.Path.Combine( Application.persistentDataPath, "IxreroAnalytics" );
						break;

					case RuntimePlatform.Android:
						noBackupDir = Platform.PlatformSpecific.Android.GetNoBackupDirectory();
						break;

					default:
						// by default just put it in the persistent data path
						noBackupDir = System.IO.Path.Combine( Application.persistentDataPath, "IxreroAnalytics" );
						break;
				}

				// make sure that the no backup directory exists
				System.IO.Directory.CreateDirectory( noBackupDir );

				// mark the folder so it is not backed up on iOS
				if ( Application.platform == RuntimePlatform.IPhonePlayer )
				{
					SetNoBackupFlagIOS( noBackupDir );
				}

				// store the common path for future use
				m_noBackupDirectory = noBackupDir;
			}

			// return the created path
			return m_noBackupDirectory;
		}

		static void SetNoBackupFlagIOS( string filePath )
		{
			Platform.PlatformSpecific.iOS.SetNoBackupFlag( filePath );
		}

		/// <summary>
		/// Returns Guid.Empty on any read, parse or write error, and Emit then rejects every event.
		/// CreateNew fails if the file already exists rather than overwriting it.
		/// </summary>
		static Guid GetOrGenerateInstallId()
		{
			string filename = System.IO.Path.Combine( GetNoBackupDirectory(), "install.id" );

			Guid installId = Guid.Empty;
			try 
			{
				if ( System.IO.File.Exists( filename ) )
				{
					installId = new Guid( System.IO.File.ReadAllText( filename ) );
					Debug.Log( "Using existing install id: " + installId );
				}
				else
				{
					// generate and attempt to write the install id
					installId = Guid.NewGuid();
					var id = installId.ToString();
					using( var file = System.IO.File.Open( filename, System.IO.FileMode.CreateNew ) )
					{	
						using( var writer = new System.IO.StreamWriter( file ) )
						{
							writer.Write(id);
						}
					}
					Debug.Log( "Generated new install id: " + installId );

					if ( Application.platform == RuntimePlatform.IPhonePlayer )
					{
						SetNoBackupFlagIOS( filename );
					}

					// note that we have just installed in this session
					m_installedThisSession = true;
				}
			}
			catch ( Exception e ) 
			{
				Debug.LogError( "Install id error: " + e.Message );
				return Guid.Empty;
			}

			return installId;
		}

		/// <summary>
		/// For example, a offset of 5h30m gives "+05:30" and one of -3h gives "-03:00". Zero prints
		/// as "+00:00".
		/// </summary>
		static string FormatUtcOffset( TimeSpan offset )
		{
			string prefix = offset.TotalMilliseconds >= 0 ? "+" : "-";
			return string.Format( "{0}{1:D2}:{2:D2}", prefix, Math.Abs( offset.Hours ), Math.Abs( offset.Minutes ) );
		}

		static void EmitSessionStartEvent()
		{
			var e = new SessionStart()
			{
				device_model 		= SystemInfo.deviceModel,
				operating_system 	= SystemInfo.operatingSystem,
				game_sku 			= AnalyticsLoadedSettings.Settings?.SkuName,
				game_version 		= Application.version,
				system_memory 		= SystemInfo.systemMemorySize,
				graphics_memory 	= SystemInfo.graphicsMemorySize,
				display_resolution 	= Screen.currentResolution.ToString(),
				processor_count 	= SystemInfo.processorCount,
				processor_frequency = SystemInfo.processorFrequency,
				processor_type 		= SystemInfo.processorType
			};

			Emit< SessionStart >( e );
		}

		/// <summary>
		/// The start takes a sequence number now, but the event itself is emitted only by
		/// EndTimedEvent.
		/// </summary>
		public static T BeginTimedEvent< T >() where T : TimedEvent, new()
		{
			return new T()
			{
				m_startTime = Time.time,
				sequence_id_start = SequenceCounter++
			};
		}

		public static void EndTimedEvent< T >( T evt ) where T : TimedEvent, new()
		{
			// This records the next number without taking it, so it equals the sequence Emit gives
			// this event.
			evt.sequence_id_end = SequenceCounter;
			evt.duration = Time.time - evt.m_startTime;

			Emit( evt );
		}

		public static string UserId
		{
			get
			{
				return m_trackingEvt.user_id; 
			}
			set
			{
				m_trackingEvt.user_id = value;
				m_trackingEvtDirty = true;
			}
		}

		public static string AdvertisingId 
		{ 
			get
			{ 
				return m_trackingEvt.advertising_id; 
			} 
			set
			{ 
				m_trackingEvt.advertising_id = value; 
				m_trackingEvtDirty = true;
			}
		}
	}
}
