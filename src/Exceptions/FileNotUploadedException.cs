using System;

namespace Renrador.Mobile.Core.Exceptions
{
    /// <summary>
    /// A file could not be uploaded to the server.
    /// </summary>
    public class FileNotUploadedException : Exception
    {
        public FileNotUploadedException(string message)
            : base(message)
        {
        }

        public FileNotUploadedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
