using System;

namespace Ixrero.Analytics
{
    /// <summary>
    /// Envelope that wraps every event with its session, install and ordering metadata.
    /// </summary>
    [Serializable]
    public class EventData< T > : IEventData
    {
		public Guid     session_id;         // guid generated when game is initiated and persisted for the duration of the process; used to group events for a single play session
        /// <summary>
        /// Resets each process, so the order is unique only together with session_id.
        /// </summary>
        public int      sequence;           // monotonically increasing and resets with each new session
        public int      foreground_sequence_id; // sequence_id when application foregrounded to group all events
		public Guid     install_id;         // guid generated on first install
		public DateTime client_utc;         // the time on the client when the event was generated
        public string   client_utc_offset;  // offset from UTC time of the client
		public T        event_info;         // one of many events that can be nested here

        public Guid     SessionId   { get { return session_id; } }
        public int      Sequence    { get { return sequence; } }
		public int      ForegroundSequenceId { get { return foreground_sequence_id; } }
		public Guid     InstallId   { get { return install_id; } }
        public DateTime ClientUtc   { get { return client_utc; } }
        public string   ClientUtcOffset { get { return client_utc_offset; } }
		public object   Event       { get { return event_info; } }
    }
}
