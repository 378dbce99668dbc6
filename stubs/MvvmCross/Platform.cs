// Stand-in for the MvvmCross 5.7 platform contracts (not served here): the trace interface and its
// levels, the main-thread dispatcher, and the Json plugin's converter over Newtonsoft.Json, so that
// [JsonConverter], [JsonProperty] and [JsonIgnore] on the app's types are honoured.
using System;
using MvvmCross.Platform.Platform;
using Newtonsoft.Json;

namespace MvvmCross.Platform.Platform
{
    /// <summary>
    /// Severity of a trace line.
    /// </summary>
    public enum MvxTraceLevel
    {
        Diagnostic,
        Warning,
        Error
    }

    /// <summary>
    /// Where MvvmCross and the app write their trace; the platform registers the implementation.
    /// </summary>
    public interface IMvxTrace
    {
        void Trace(MvxTraceLevel level, string tag, Func<string> message);

        void Trace(MvxTraceLevel level, string tag, string message);

        void Trace(MvxTraceLevel level, string tag, string message, params object[] args);
    }

    /// <summary>
    /// Text (de)serialisation as the Json plugin provides it.
    /// </summary>
    public interface IMvxJsonConverter
    {
        string SerializeObject(object toSerialise);

        T DeserializeObject<T>(string inputText);
    }
}

namespace MvvmCross.Platform.Core
{
    /// <summary>
    /// Runs an action on the UI thread.
    /// </summary>
    public interface IMvxMainThreadDispatcher
    {
        bool RequestMainThreadAction(Action action, bool maskExceptions = true);
    }
}

namespace MvvmCross.Plugins.Json
{
    /// <summary>
    /// IMvxJsonConverter over Newtonsoft.Json with its default settings.
    /// </summary>
    public class MvxJsonConverter : IMvxJsonConverter
    {
        public string SerializeObject(object toSerialise)
        {
            return JsonConvert.SerializeObject(toSerialise);
        }

        public T DeserializeObject<T>(string inputText)
        {
            return JsonConvert.DeserializeObject<T>(inputText);
        }
    }
}
