/*
 * Exception that carries the HTTP status code of a failed request.
 */
using System;
using System.Net;

namespace Renrador.Mobile.Core.Exceptions
{
    public class BadRequestException : Exception
    {
        public HttpStatusCode StatusCode { get; set; }
    }
}
