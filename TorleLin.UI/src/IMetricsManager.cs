/*
 * Declares tracking custom events by name, optionally with string key-value properties attached.
 */
using System.Collections.Generic;

namespace TorleLin.UI
{
    public interface IMetricsManager
    {
        // Custom Events
        void TrackEvent(string eventName);
        void TrackEvent(string eventName, Dictionary<string, string> properties);
    }
}
