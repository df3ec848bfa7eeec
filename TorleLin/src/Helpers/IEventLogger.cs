/*
 * Declares tracking an event by name, with an overload that also carries string key-value
 * properties.
 */
using System.Collections.Generic;

namespace TorleLin.Helpers
{
    public interface IEventLogger
    {
        void TrackEvent(string eventName);
        void TrackEvent(string eventName, Dictionary<string, string> properties);
    }
}
