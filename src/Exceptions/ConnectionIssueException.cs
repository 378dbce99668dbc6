/*
 * Exception type that adds no members to Exception.
 */
using System;

namespace Renrador.Mobile.Core.Exceptions
{
    public class ConnectionIssueException : Exception
    { }
}
