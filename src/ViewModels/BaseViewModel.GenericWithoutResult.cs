/*
 * Base for view models that receive a navigation parameter and return nothing. It has the same
 * IsBusy change notification and once-only PostStart as the other base view models.
 */
using MvvmCross.Core.ViewModels;

namespace Renrador.Mobile.Core.ViewModels
{
    public abstract class BaseViewModel<TParameter> : MvxViewModel<TParameter> where TParameter : class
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

        protected void Close()
        {
            base.Close(this);
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // An override of PostStart must call base, because only base sets _isStarted and stops
            // it from running again on later appearances.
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
