using System;
using System.Collections.Generic;

namespace Renrador.Mobile.Core.Swagger
{
    /// <summary>
    /// Thrown by the REST clients when the server answers with a status that is not a success.
    /// </summary>
    public class SwaggerException : Exception
    {
        public int StatusCode { get; private set; }

        public string Response { get; private set; }

        public Dictionary<string, IEnumerable<string>> Headers { get; private set; }

        public SwaggerException(string message, int statusCode, string response,
            Dictionary<string, IEnumerable<string>> headers, Exception innerException)
            : base(message, innerException)
        {
            StatusCode = statusCode;
            Response = response;
            Headers = headers;
        }
    }

    /// <summary>
    /// A SwaggerException whose error body was read into a typed Result.
    /// </summary>
    public class SwaggerException<TResult> : SwaggerException
    {
        public TResult Result { get; private set; }

        public SwaggerException(string message, int statusCode, string response,
            Dictionary<string, IEnumerable<string>> headers, TResult result, Exception innerException)
            : base(message, statusCode, response, headers, innerException)
        {
            Result = result;
        }
    }
}
