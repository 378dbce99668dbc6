// Stand-in for Microsoft.AppCenter (not served here): the start call the app core makes.
// Nothing is sent anywhere; Analytics and Crashes keep what they are given in memory.
using System;

namespace Microsoft.AppCenter
{
    /// <summary>
    /// Starts the App Center services; here there is no service to reach, so it only keeps the log level.
    /// </summary>
    public static class AppCenter
    {
        public static LogLevel LogLevel { get; set; }

        public static void Start(string appSecret, params Type[] services)
        {
        }
    }

    /// <summary>
    /// How much App Center logs.
    /// </summary>
    public enum LogLevel
    {
        Info
    }
}
