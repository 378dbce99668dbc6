/*
 * Internal exception that carries an update URL along with a message and an inner exception; every
 * constructor sets UpdateUrl, and the shorter ones leave the message or inner exception at
 * Exception's defaults.
 */
using System;

namespace Renrador.Mobile.Core.Exceptions
{
    class NotSupportedAPIException : Exception
    {
        public string UpdateUrl { get; set; }

        public NotSupportedAPIException(string updateUrl)
        {
            UpdateUrl = updateUrl;
        }

        public NotSupportedAPIException(string updateUrl, string message)
            : base(message)
        {
            UpdateUrl = updateUrl;
        }

        public NotSupportedAPIException(string updateUrl, string message, Exception innerException)
            : base(message, innerException)
        {
            UpdateUrl = updateUrl;
        }
    }
}
