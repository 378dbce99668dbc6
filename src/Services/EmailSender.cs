/*
 * Opens the device mail composer with a prepared subject, body and recipients, and only traces
 * failures.
 */
using MvvmCross.Platform.Platform;
using Renrador.Mobile.Core.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Renrador.Mobile.Core.Services
{
    public class EmailSender : IEmailSender
    {
        private readonly IMvxTrace _mvxTrace;
        public EmailSender(IMvxTrace mvxTrace)
        {
            _mvxTrace = mvxTrace;
        }

        /// <summary>
        /// Never throws to the caller. Callers cannot tell from the returned task whether the
        /// composer opened.
        /// </summary>
        public async Task SendEmailAsync(string subject, string body, List<string> recipients)
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = subject,
                    Body = body,
                    To = recipients
                };
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException fbnsEx)
            {
                // A device without mail support is traced only as a diagnostic. Every other
                // failure is traced as an error below.
                _mvxTrace.Trace(MvxTraceLevel.Diagnostic, nameof(EmailSender), fbnsEx.Message);
            }
            catch (Exception ex)
            {
                _mvxTrace.Trace(MvxTraceLevel.Error, nameof(EmailSender), ex.Message);
            }
        }
    }
}
