/*
 * Forwards analytics events, with or without a property dictionary, to the platform
 * IMetricsManager, which is resolved from DependencyService on every call rather than held in a
 * field.
 */
using System.Collections.Generic;
using TorleLin.UI;
using Xamarin.Forms;

namespace TorleLin.Helpers
{
    public class EventLogger : IEventLogger
    {
        public void TrackEvent(string eventName)
        {
            DependencyService.Get<IMetricsManager>().TrackEvent(eventName);
        }

        public void TrackEvent(string eventName, Dictionary<string, string> properties)
        {
            DependencyService.Get<IMetricsManager>().TrackEvent(eventName, properties);
        }
    }
}
