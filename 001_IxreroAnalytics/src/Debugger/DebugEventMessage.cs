/*
 * Serializable wrapper that pairs an emitted event with a stack trace string and exposes both
 * read-only through IDebugEventMessage, so callers do not need the event's type parameter.
 */
namespace Ixrero.Analytics.Debugger
{
    public interface IDebugEventMessage
    {
        IEventData Event { get; }
        string StackTrace { get; }
    }

    [System.Serializable]
    public class DebugEventMessage<T> : IDebugEventMessage
    {
        public EventData<T> event_data;
        public string stack_trace;

        // IDebugEventMessage
        public IEventData Event { get { return event_data; } }
        public string StackTrace { get { return stack_trace; } }
    }
}
