/*
 * Base for view models that receive a parameter and hand a result back to the caller that
 * navigated to them. IsBusy notifies bindings only when its value changes, and PostStart runs on
 * the view's first appearance.
 */
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using Renrador.Mobile.Core.ViewModels;

namespace Renrador.Mobile.Core.ViewModels
{
    public abstract class BaseViewModel<TParameter, TResult> : MvxViewModel<TParameter, TResult> where TParameter : class
        where TResult : class
    {
        bool _isStarted;
        bool _isBusy;

        public virtual bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy == value)
                {
                    return;
                }

                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        /// <summary>
        /// Closes the view first, then completes the caller's awaited result. With no completion
        /// source, nobody is waiting, so an already finished Task&lt;bool&gt; of false is returned.
        /// </summary>
        public virtual Task Close(TResult result)
        {
            base.Close(this);

            if (CloseCompletionSource == null)
            {
                return Task.FromResult(false);
            }

            // SetResult throws on a source that has already finished, so a second Close returns
            // the existing task and the first result stands.
            if (!CloseCompletionSource.Task.IsCanceled &&
                !CloseCompletionSource.Task.IsFaulted &&
                !CloseCompletionSource.Task.IsCompleted)
            {
                CloseCompletionSource.SetResult(result);
            }

            return CloseCompletionSource.Task;
        }

        /// <summary>
        /// Closes without a result; the waiting caller gets null.
        /// </summary>
        protected Task Close()
        {
            return Close(null);
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // Only the base PostStart sets _isStarted, so an override that skips base runs again
            // on every appearance.
            if (!_isStarted)
            {
                PostStart();
            }
        }

        public virtual void PostStart()
        {
            _isStarted = true;
        }
    }
}
