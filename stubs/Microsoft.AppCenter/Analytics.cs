// Stand-in for Microsoft.AppCenter.Analytics (not served here): keeps the tracked event names in
// memory instead of sending them.
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    /// <summary>
    /// Tracks named events; Events lists them in the order they were tracked.
    /// </summary>
    public static class Analytics
    {
        private static readonly List<string> _events = new List<string>();

        public static IReadOnlyList<string> Events
        {
            get
            {
                lock (_events)
                {
                    return _events.ToArray();
                }
            }
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            lock (_events)
            {
                _events.Add(name);
            }
        }
    }
}
