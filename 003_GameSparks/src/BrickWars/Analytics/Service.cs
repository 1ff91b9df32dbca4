/*
 * Forwards analytics events to Ixrero's AnalyticsService. Plain events are emitted at once, and
 * timed events are begun and ended through the two timed calls. T sets the event type the service
 * receives.
 */
using Ixrero.Analytics;

namespace BrickWars.Analytics {
    /// <summary>
    /// Thin wrapper over the Ixrero analytics service.
    /// </summary>
    public class Service
    {
        public static void Submit<T>(T analyticEvent)
        {
            AnalyticsService.Emit<T>(analyticEvent);
        }

        /// <summary>
        /// Returns a new event of type T from the service. Pass it later to SubmitTimed to end the
        /// timing.
        /// </summary>
        public static T BeginTimedEvent<T>() where T : Events.timed_event, new()
        {
            return AnalyticsService.BeginTimedEvent<T>();
        }

        public static void SubmitTimed<T>(T timedEvent) where T : Events.timed_event, new()
        {
            AnalyticsService.EndTimedEvent<T>(timedEvent);
        }
    }
}
