/*
 * Triggers a device vibration. Any failure is traced rather than thrown, so callers never see an
 * exception.
 */
using System;
using MvvmCross.Platform.Platform;
using Renrador.Mobile.Core.Services.Interfaces;
using Xamarin.Essentials;

namespace Renrador.Mobile.Core.Services
{
    public class VibrateManager : IVibrateManager
    {
        private readonly IMvxTrace _mvxTrace;

        public VibrateManager(IMvxTrace mvxTrace)
        {
            _mvxTrace = mvxTrace;
        }

        public void Vibrate()
        {
            try
            {
                Vibration.Vibrate();
            }
            catch (FeatureNotSupportedException ex)
            {
                // Missing vibration support is logged only at diagnostic level.
                _mvxTrace.Trace(MvxTraceLevel.Diagnostic, nameof(VibrateManager), ex.Message);
            }
            catch (Exception ex)
            {
                // Every other failure is logged as an error and swallowed.
                _mvxTrace.Trace(MvxTraceLevel.Error, nameof(VibrateManager), ex.Message);
            }
        }
    }
}
