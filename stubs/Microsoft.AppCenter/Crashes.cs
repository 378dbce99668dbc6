// Stand-in for Microsoft.AppCenter.Crashes (not served here): keeps the tracked errors in memory
// instead of sending them.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    /// <summary>
    /// Tracks handled errors; Errors lists them in the order they were tracked.
    /// </summary>
    public static class Crashes
    {
        private static readonly List<Exception> _errors = new List<Exception>();

        public static IReadOnlyList<Exception> Errors
        {
            get
            {
                lock (_errors)
                {
                    return _errors.ToArray();
                }
            }
        }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            lock (_errors)
            {
                _errors.Add(exception);
            }
        }
    }
}
