/*
 * Builds one string from an exception's message and stack trace, prefixed by the inner exception's
 * message and stack trace when there is one.
 */
using System;

namespace Renrador.Mobile.Core.Helpers
{
    public static class ExceptionExtensions
    {
        public static string ToStringWithStack(this Exception exception)
        {
            string result = "";

            if (exception.InnerException != null)
            {
                result = exception.InnerException.Message + " " + exception.InnerException.StackTrace;
            }

            result += exception.Message + " " + exception.StackTrace;
            return result;
        }
    }

}
