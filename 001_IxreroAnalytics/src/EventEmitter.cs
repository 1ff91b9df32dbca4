/*
 * Uploads event files from the pending directory to the analytics server, one file at a time. When
 * no file is in flight, Update picks the lowest-numbered file. Send moves that file into the
 * uploading directory and posts its bytes. It then deletes the file on a 200 or 400, or moves it
 * back and waits with growing backoff before resending it. m_currentFile is the in-flight marker,
 * non-empty from selection until a response handler clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Ixrero.Analytics
{
    internal class EventEmitter : MonoBehaviour
    {
        private const   float   RetryMaxTime    = 300.0f;		// 5 minutes max hard cap
        private const   float   RetryTimeOffset = 5.0f;		    // maximum random spread added to each retry period
        private const   float   DefaultRetryTime    = 10.0f;	// initial retry period is 10 seconds

		private const   string  UrlParams = "/api/analytic/v2/event?apikey={0}&channel={1}";
		
		private string m_url;
		private string m_apiKey;
		private string m_cacheDir;
		private string m_uploadingDir;
		string m_currentFile = string.Empty;
		List< string > m_pendingFiles = new List< string >();

        /// <summary>
        /// Wait before the next resend of a failed file. It returns to DefaultRetryTime after any
        /// 200 or 400 response.
        /// </summary>
        float m_currentRetryTime = DefaultRetryTime;
        float m_retryTimer;
        bool  m_isRetryWaiting;
		bool  m_isPaused;

		/// <summary>
		/// Must be called before Start runs, since Start and Update both stop early while either
		/// directory is null. AnalyticsService calls it right after adding the component.
		/// </summary>
		public void SetCacheDirectory( string cachePath, string uploadingPath )
		{
			m_cacheDir = cachePath;
			m_uploadingDir = uploadingPath;
		}

        void EmitProcessedEvent( string file )
        {
			StartCoroutine( Send( file ) );
        }
		
		IEnumerator Send( string file )
        {
			// move the file to the uploading directory while it is sent
			var srcPath = System.IO.Path.Combine( m_cacheDir, file );
			var dstPath = System.IO.Path.Combine( m_uploadingDir, file );
			try
			{
				System.IO.File.Move( srcPath, dstPath );
			}
			catch ( Exception e )
			{
				Debug.LogException( e );
				// Clearing the marker on a failed move lets the next Update pick a file again from
				// the list.
				m_currentFile = string.Empty;
				yield break;
			}

			// post the file
			UnityWebRequest httpRequest = new UnityWebRequest( m_url );
			httpRequest.uploadHandler = new UploadHandlerRaw( System.IO.File.ReadAllBytes( dstPath ) );
			httpRequest.downloadHandler = new DownloadHandlerBuffer();
			httpRequest.method = "POST";

			// The coroutine resumes when the request finishes. Any code other than 200 or 400,
			// including a failed connection, ends in the retry path.
			yield return httpRequest.Send();

			// report any events the server rejected
			if ( httpRequest.responseCode == 200 )
			{
				try
				{
					var response = JsonUtility.FromJson< APIResponseObject >( httpRequest.downloadHandler.text );
					var invalid = response.invalid;
					if ( invalid != null && invalid.Count > 0 )
					{
						string errors = "";
						for ( int i = 0; i < invalid.Count; ++i )
						{
							string suffix = ( i == 0 && invalid.Count > 1 ) ? ") (more..)\n" : ")\n";
							errors += invalid[ i ].error + " (line " + invalid[ i ].line + suffix;
						}
						Debug.LogError( "Analytics Ingress server returned errors:\n" + errors );
					}

					// This runs inside the try, so a failure while reporting to the editor is only
					// logged and does not stop the file being deleted below.
					HandleDebugger( dstPath, response );
				}
				catch ( Exception e )
				{
					Debug.LogException( e );
				}
			}

            // successful response
            if ( httpRequest.responseCode == 200 )
            {
                SuccessResponse( file );
                yield break;
            }

            // client error
            if ( httpRequest.responseCode == 400 )
            {
                // A 400 deletes the file just as success does, so events in a rejected batch are
                // not resent.
                ClientErrorResponse( file );
                yield break;
            }

            // retry in all other cases
            RetryResponse( file );
        }

		/// <summary>
		/// Sets the pause flag so Update starts no new uploads. On iOS and Android it then passes
		/// both directories and the URL to the native background uploader; other platforms do
		/// nothing more.
		/// </summary>
		public void OnBackgrounded()
		{
			m_isPaused = true;
			StartBackgroundUpload();
		}

		public void OnForegrounded()
		{
			m_isPaused = false;
		}

		void StartBackgroundUpload()
		{
			switch( Application.platform )
			{
				case RuntimePlatform.IPhonePlayer:
					Platform.PlatformSpecific.iOS.BeginBackgroundUpload( m_cacheDir, m_uploadingDir, m_url );
					break;

				case RuntimePlatform.Android:
					Platform.PlatformSpecific.Android.BeginBackgroundUpload( m_cacheDir, m_uploadingDir, m_url );
					break;
			}
		}

        private void Start()
        {
			// check cache directory
			if ( m_cacheDir == null || m_uploadingDir == null )
			{
				Debug.LogError( "Event emitter does not have cache directory set" );
				return;
			}

			// load analytic settings
			var settings = AnalyticsLoadedSettings.Settings;
			if ( settings == null )
			{
				Debug.LogError( "AnalyticsLoadedSettings.Settings is null" );
				return;
			}

			m_url = settings.ServerUrl;
			m_apiKey = settings.ApiKey;

			// make sure we have an asset url
			if ( string.IsNullOrEmpty( m_url ) )
			{
				return;
			}

			// format our url
			m_url += string.Format( UrlParams, m_apiKey, settings.TestMode ? "test" : "default" );
		}

        private void Update()
        {
			// don't send any files while we are paused (ie. background running)
			if ( m_isPaused )
			{
				return;
			}

			// don't do anything if we don't have all our settings
			if ( m_cacheDir == null || string.IsNullOrEmpty( m_url ) || string.IsNullOrEmpty( m_apiKey ) )
			{
				return;
			}

            // currently processing something
            if(m_currentFile != string.Empty)
            {
                // waiting retry
                if(m_isRetryWaiting)
                {
                    m_retryTimer += Time.deltaTime;
                    // The timer adds scaled frame time, so the wait stretches or halts with
                    // Time.timeScale.
                    if(m_retryTimer >= m_currentRetryTime)
                    {
                        m_retryTimer = 0.0f;
                        m_isRetryWaiting = false;

                        EmitProcessedEvent( m_currentFile );
                    }
                }
            }
			// not doing anything, check if we have more events to send
            else
            {
				// rebuild our list
				if ( m_pendingFiles.Count == 0 )
				{
					// The directory is listed again only when the cached list is empty. Files
					// written after a listing wait until the current list is used up.
					m_pendingFiles = new List< string >( System.IO.Directory.GetFiles( m_cacheDir ) );
				}

                m_currentFile = GetOldestFile();
                if(m_currentFile != string.Empty)
                {
                    EmitProcessedEvent( m_currentFile );
                }
            }
        }

        /// <summary>
        /// Names that do not parse as integers are skipped; the list is cleared once only those
        /// remain. With a tie, the later index wins.
        /// </summary>
        private string GetOldestFile()
        {
			if ( m_pendingFiles.Count == 0 )
			{
				return string.Empty;
			}

			// find the lowest numbered file
			int lowestIndex = -1;
			int lowestNum = Int32.MaxValue;
			for ( int i = 0; i < m_pendingFiles.Count; ++i )
			{
				var filename = System.IO.Path.GetFileNameWithoutExtension( m_pendingFiles[ i ] );

				int fileNum = 0;
				if ( Int32.TryParse( filename, out fileNum ) )
				{
					if ( fileNum <= lowestNum )
					{
						lowestNum = fileNum;
						lowestIndex = i;
					}
				}
			}

			// no file found; return nothing
			if ( lowestIndex == -1 )
			{
				m_pendingFiles.Clear();
				return string.Empty;
			}

			// get the filename
			var filePath = m_pendingFiles[ lowestIndex ];

			// swap trick so we don't disturb enumeration
			m_pendingFiles[ lowestIndex ] = m_pendingFiles[ m_pendingFiles.Count - 1 ];
			// Removing from the end after moving the last entry into the chosen slot avoids a
			// shift. List order is lost, which does no harm because every pick scans for the
			// minimum.
			m_pendingFiles.RemoveAt( m_pendingFiles.Count - 1 );

            return System.IO.Path.GetFileName( filePath );
        }

        private void SuccessResponse(string file)
        {
            if(m_currentFile != file)
            {
                throw new Exception("Filename mismatch");
            }
			System.IO.File.Delete( System.IO.Path.Combine( m_uploadingDir, file ) );
            m_currentFile = string.Empty;
            m_currentRetryTime = DefaultRetryTime;
        }
        
        private void ClientErrorResponse(string file)
        {
            if(m_currentFile != file)
            {
                throw new Exception("Filename mismatch");
            }
			System.IO.File.Delete( System.IO.Path.Combine( m_uploadingDir, file ) );
            m_currentFile = string.Empty;
            m_currentRetryTime = DefaultRetryTime;
        }

        private void RetryResponse(string file)
        {
            if(m_currentFile != file)
            {
                throw new Exception("Filename mismatch");
            }

			// move the file back so it can be sent again
			System.IO.File.Move( System.IO.Path.Combine( m_uploadingDir, file ), System.IO.Path.Combine( m_cacheDir, m_currentFile ) );
            // The file is back in pending and m_currentFile is kept, so Update resends this same
            // file once the wait ends instead of picking another.
            m_isRetryWaiting = true;

            float randomSpread = UnityEngine.Random.Range(0.0f, RetryTimeOffset);

            // Backoff example: from 10 s, a failure gives 20 plus up to 5, say 22. The next
            // failure gives 44 plus spread, and doubling goes on until the 300 s cap.
            m_currentRetryTime = Math.Min(m_currentRetryTime * 2.0f + randomSpread, RetryMaxTime);
		}

		private void HandleDebugger( string file, APIResponseObject response )
		{
			if ( !Debugger.EditorConnection.ShouldSend )
			{
				return;
			}

			// Each line of the sent file is one event, and the server's invalid.line values index
			// into this array.
			string[] lines = System.IO.File.ReadAllLines( file );
			if ( lines.Length == 0 )
			{
				return;
			}

			var message = new Debugger.DebugServerResponseMessage();
			message.SequenceIds = new int[ lines.Length ];

			// collect the session and sequence ids of the sent events
			for ( int i = 0; i < lines.Length; ++i )
			{
				try
				{
					var metadata = DecodeMetadata( lines[ i ] );
					var sessionId = new Guid( metadata.session_id );
					// The first decoded session id is kept for the message. Lines that fail to
					// decode leave 0 in their SequenceIds slot.
					if ( message.SessionId == Guid.Empty )
					{
						message.SessionId = sessionId;
					}
					message.SequenceIds[ i ] = metadata.sequence;
				}
				catch ( Exception e )
				{
					Debug.LogException( e );
				}
			}

			// collect the errors the server returned
			var errors = new List< Debugger.DebugServerResponseError >();
			foreach ( var invalid in response.invalid )
			{
				try
				{
					var metadata = DecodeMetadata( lines[ invalid.line ] );
					var error = new Debugger.DebugServerResponseError();
					error.SequenceId = metadata.sequence;
					error.Error = invalid.error;
					errors.Add( error );
				}
				catch ( Exception e )
				{
					Debug.LogException( e );
				}
			}

			message.Errors = errors.ToArray();
			Debugger.EditorConnection.SendMessage( Debugger.DebugMessageGuid.ServerResponseGuid, EventSerializer.Serialize( message ) );
		}

		private DebugEventMetadata DecodeMetadata( string evt )
		{
			return JsonUtility.FromJson< DebugEventMetadata >( evt );
		}
		
    }
}
