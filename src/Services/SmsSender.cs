/*
 * Opens the platform SMS composer with a prefilled message and recipient. Any failure is traced
 * rather than thrown, so awaiting callers never see an exception.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Platform.Platform;
using Renrador.Mobile.Core.Services.Interfaces;
using Xamarin.Essentials;

namespace Renrador.Mobile.Core.Services
{
    public class SmsSender : ISmsSender
    {
        private readonly IMvxTrace _mvxTrace;

        public SmsSender(IMvxTrace mvxTrace)
        {
            _mvxTrace = mvxTrace;
        }

        public async Task SendSmsAsync(string messageText, string recipient)
        {
            try
            {
                await Sms.ComposeAsync(new SmsMessage(messageText, recipient));
            }
            catch (FeatureNotSupportedException ex)
            {
                // Devices without SMS support are logged only at diagnostic level.
                _mvxTrace.Trace(MvxTraceLevel.Diagnostic, nameof(SmsSender), ex.Message);
            }
            catch (Exception ex)
            {
                // Every other failure is logged as an error and swallowed.
                _mvxTrace.Trace(MvxTraceLevel.Error, nameof(SmsSender), ex.Message);
            }
        }
    }
}
