/*
 * Flattens one analytics event into the record that gets serialised. The payload and its session,
 * sequence and clock fields come from IEventData, the type name and version come from the
 * payload's AnalyticEventTypeAttribute, and the install id comes from AnalyticsService.
 */
namespace Ixrero.Analytics
{
    public struct EventWrapper
    {
        public object data;
        public string session_id;
        public string install_id;
        public int sequence;
        public int foreground_sequence_id;
        public string client_utc;
        public string client_utc_offset;
        public string event_type;
        public uint event_version;

        public EventWrapper(IEventData eventData)
        {
            // Looks on the payload's runtime type, inherited attributes included, and uses the
            // first match.
            var attrib = System.Attribute.GetCustomAttributes(eventData.Event.GetType(), typeof(AnalyticEventTypeAttribute), true)[0] as AnalyticEventTypeAttribute;
            if(attrib == null)
                throw new System.Exception("Event does not have the AnalyticEventType attribute.");
            
            data = eventData.Event;
            session_id = eventData.SessionId.ToString();
            sequence = eventData.Sequence;
            foreground_sequence_id = eventData.ForegroundSequenceId;
            client_utc = eventData.ClientUtc.ToString(SerializationUtils.utcFormat);
            client_utc_offset = eventData.ClientUtcOffset;
            event_type = attrib.Name;
            event_version = attrib.Version;
            // Taken from the service rather than from the event.
            install_id = AnalyticsService.InstallId.ToString();
        }
    }
}
