/*
 * Runs MvvmCross main-thread requests through Xamarin.Forms by queuing each action on the UI
 * thread.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Platform;
using System;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.Services
{
    public class MvxFormsMainThreadDispatcher
        : IMvxMainThreadDispatcher
    {
        public bool RequestMainThreadAction(Action action, bool maskExceptions = true)
        {
            // Queues the action and returns true at once, before the action has run.
            Device.BeginInvokeOnMainThread(action);
            return true;
        }    
    }

}
