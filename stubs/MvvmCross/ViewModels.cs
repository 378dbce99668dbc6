// Stand-in for the MvvmCross 5.7 view-model layer (not served here): property-change base,
// observable collection, the view-model bases with their lifecycle members, bundles, view-model
// requests and presentation hints. The navigation service drives the lifecycle in the 5.7 order.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.Core.Navigation;
using MvvmCross.Platform;

namespace MvvmCross.Core.ViewModels
{
    /// <summary>
    /// INotifyPropertyChanged base with name, expression and ref-setter helpers.
    /// </summary>
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        public virtual void RaisePropertyChanged([CallerMemberName] string whichProperty = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(whichProperty));
        }

        /// <summary>
        /// Stores the value and raises the change; returns false when the value was already equal.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }

    /// <summary>
    /// ObservableCollection that can add many items with one Reset notification.
    /// </summary>
    public class MvxObservableCollection<T> : ObservableCollection<T>
    {
        public MvxObservableCollection()
        {
        }

        public MvxObservableCollection(IEnumerable<T> items)
            : base(items)
        {
        }

        public void AddRange(IEnumerable<T> items)
        {
            CheckReentrancy();
            foreach (var item in items)
            {
                Items.Add(item);
            }

            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    /// <summary>
    /// Lifecycle of a view model as the navigation service and its page call it.
    /// </summary>
    public interface IMvxViewModel
    {
        void Init(IMvxBundle parameters);

        void Start();

        void Prepare();

        Task Initialize();

        void ViewAppearing();

        void ViewAppeared();

        void ViewDisappearing();

        void ViewDisappeared();

        void ViewDestroy();
    }

    /// <summary>
    /// A view model that receives a typed parameter.
    /// </summary>
    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    /// <summary>
    /// A view model whose caller awaits a result through CloseCompletionSource.
    /// </summary>
    public interface IMvxViewModelResult<TResult> : IMvxViewModel
    {
        TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }

    /// <summary>
    /// A view model with a typed parameter and a result.
    /// </summary>
    public interface IMvxViewModel<TParameter, TResult> : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult>
    {
    }

    /// <summary>
    /// Base that can close a view model through the navigation service.
    /// </summary>
    public abstract class MvxNavigatingObject : MvxNotifyPropertyChanged
    {
        protected bool Close(IMvxViewModel viewModel)
        {
            return Mvx.Resolve<IMvxNavigationService>().ChangePresentation(new MvxClosePresentationHint(viewModel));
        }
    }

    /// <summary>
    /// View model base; every lifecycle member does nothing unless overridden.
    /// </summary>
    public abstract class MvxViewModel : MvxNavigatingObject, IMvxViewModel
    {
        public void Init(IMvxBundle parameters)
        {
            InitFromBundle(parameters);
        }

        public virtual void Start()
        {
        }

        public virtual void Prepare()
        {
        }

        public virtual Task Initialize()
        {
            return Task.FromResult(true);
        }

        public virtual void ViewAppearing()
        {
        }

        public virtual void ViewAppeared()
        {
        }

        public virtual void ViewDisappearing()
        {
        }

        public virtual void ViewDisappeared()
        {
        }

        public virtual void ViewDestroy()
        {
        }

        protected virtual void InitFromBundle(IMvxBundle parameters)
        {
        }
    }

    /// <summary>
    /// View model base that receives a typed parameter after Start and Prepare().
    /// </summary>
    public abstract class MvxViewModel<TParameter> : MvxViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
    }

    /// <summary>
    /// View model base whose caller awaits a result; a view destroyed before a result is set
    /// cancels the wait.
    /// </summary>
    public abstract class MvxViewModelResult<TResult> : MvxViewModel, IMvxViewModelResult<TResult>
    {
        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public override void ViewDestroy()
        {
            CloseCompletionSource?.TrySetCanceled();
            base.ViewDestroy();
        }
    }

    /// <summary>
    /// View model base with a typed parameter and a result.
    /// </summary>
    public abstract class MvxViewModel<TParameter, TResult> : MvxViewModelResult<TResult>, IMvxViewModel<TParameter, TResult>
    {
        public abstract void Prepare(TParameter parameter);
    }

    /// <summary>
    /// String key/value parameters of a navigation.
    /// </summary>
    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }

    /// <summary>
    /// A bundle over a copy of the given values (empty when none are given).
    /// </summary>
    public class MvxBundle : IMvxBundle
    {
        public MvxBundle(IDictionary<string, string> data = null)
        {
            Data = data == null ? new Dictionary<string, string>() : new Dictionary<string, string>(data);
        }

        public IDictionary<string, string> Data { get; }
    }

    /// <summary>
    /// Which view model to show and with which bundle values; a navigation facade answers one.
    /// </summary>
    public class MvxViewModelRequest
    {
        public MvxViewModelRequest(Type viewModelType, IMvxBundle parameterBundle, IMvxBundle presentationBundle)
        {
            ViewModelType = viewModelType;
            ParameterValues = parameterBundle?.Data ?? new Dictionary<string, string>();
        }

        public Type ViewModelType { get; }

        public IDictionary<string, string> ParameterValues { get; }
    }

    /// <summary>
    /// A request to change what is on screen without showing a new view model.
    /// </summary>
    public abstract class MvxPresentationHint
    {
    }

    /// <summary>
    /// Removes the page of the given view model.
    /// </summary>
    public class MvxClosePresentationHint : MvxPresentationHint
    {
        public MvxClosePresentationHint(IMvxViewModel viewModelToClose)
        {
            ViewModelToClose = viewModelToClose;
        }

        public IMvxViewModel ViewModelToClose { get; }
    }
}

namespace MvvmCross.Core.ViewModels.Hints
{
    /// <summary>
    /// Closes every modal page, then pops the navigation stack to its root.
    /// </summary>
    public class MvxPopToRootPresentationHint : MvxPresentationHint
    {
        public MvxPopToRootPresentationHint(bool animated = true)
        {
            Animated = animated;
        }

        public bool Animated { get; }
    }
}
