// Stand-in for FFImageLoading's IMiniLogger (not served here): the logger the image loader writes to.
using System;

namespace FFImageLoading.Helpers
{
    /// <summary>
    /// Debug and error output of the image loader.
    /// </summary>
    public interface IMiniLogger
    {
        void Debug(string message);

        void Error(string errorMessage);

        void Error(string errorMessage, Exception ex);
    }
}
