/*
 * Sends MvvmCross trace output and FFImageLoading's logger into one Serilog logger, putting each
 * message's tag in front of it. Image-library calls use the tag FFImageLoading and pass through
 * the string Trace method. Diagnostic becomes Information and Warning stays Warning. Error is both
 * logged and reported to App Center Crashes. Any other trace level is dropped.
 */
namespace Renrador.Mobile.Core
{
    using System;
    using System.Collections.Generic;

    using FFImageLoading.Helpers;

    using MvvmCross.Platform.Platform;

    using Microsoft.AppCenter.Crashes;

    using Serilog;

    public class MvxSerilogTrace : IMvxTrace, IMiniLogger
    {
        private readonly ILogger logger;

        public MvxSerilogTrace(ILogger logger)
        {
            this.logger = logger;
        }

        public void Debug(string message)
        {
            this.Trace(MvxTraceLevel.Diagnostic, "FFImageLoading", message);
        }

        public void Error(string errorMessage)
        {
            this.Trace(MvxTraceLevel.Error, "FFImageLoading", errorMessage);
        }

        public void Error(string errorMessage, Exception ex)
        {
            // Only the exception message is kept; its type and stack trace are not passed on.
            this.Trace(MvxTraceLevel.Error, "FFImageLoading", errorMessage + " " + ex.Message);
        }

        public void Trace(MvxTraceLevel level, string tag, Func<string> message)
        {
            // The message factory runs before the level is checked, so it runs even for levels the
            // switch drops.
            this.Trace(level, tag, message.Invoke());
        }

        public void Trace(MvxTraceLevel level, string tag, string message)
        {
            switch (level)
            {
                case MvxTraceLevel.Diagnostic:
                    this.logger.Information(tag + " " + message);
                    break;

                case MvxTraceLevel.Error:
                    this.logger.Error(tag + " " + message);
                    // The Crashes report builds a new exception from the bare message; the tag
                    // goes along only as a property, next to the message.
                    Crashes.TrackError(new Exception(message), new Dictionary<string, string> { { "tag", tag }, { "message", message } });
                    break;

                case MvxTraceLevel.Warning:
                    this.logger.Warning(tag + " " + message);
                    break;
            }
        }

        public void Trace(MvxTraceLevel level, string tag, string message, params object[] args)
        {
            switch (level)
            {
                case MvxTraceLevel.Diagnostic:
                    // The args fill the placeholders of the Serilog message template made from the
                    // tag plus the message.
                    this.logger.Information(tag + " " + message, args);
                    break;

                case MvxTraceLevel.Error:
                    this.logger.Error(tag + " " + message, args);
                    Crashes.TrackError(new Exception(message), new Dictionary<string, string> { { "tag", tag }, { "message", message } });
                    break;

                case MvxTraceLevel.Warning:
                    this.logger.Warning(tag + " " + message, args);
                    break;
            }
        }
    }
}
