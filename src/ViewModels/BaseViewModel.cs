/*
 * Parameterless base view model with three parts: an IsBusy flag that notifies bindings only on
 * real changes, a PostStart hook that runs on the first appearance of its view, and a public Close
 * that closes this view model.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross;
using Renrador.Mobile.Core.ViewModels;

namespace Renrador.Mobile.Core.ViewModels
{
    public class BaseViewModel :
        MvxViewModel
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

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // Once the base PostStart has run, later appearances skip PostStart.
            if (!_isStarted)
            {
                PostStart();
            }
        }

        public virtual void PostStart()
        {
            _isStarted = true;
        }

        public void Close()
        {
            base.Close(this);
        }
    }
}
