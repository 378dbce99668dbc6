// Stand-in for the MvvmCross 5.7 commands (not served here): sync and async ICommand
// implementations over delegates. None of the app's commands has a can-execute rule, so
// CanExecute is always true.
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Core.ViewModels
{
    /// <summary>
    /// An MvvmCross command.
    /// </summary>
    public interface IMvxCommand : ICommand
    {
    }

    /// <summary>
    /// A command with a typed parameter.
    /// </summary>
    public interface IMvxCommand<T> : IMvxCommand
    {
        void Execute(T parameter);
    }

    /// <summary>
    /// A command whose run can be awaited.
    /// </summary>
    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);
    }

    /// <summary>
    /// An awaitable command with a typed parameter.
    /// </summary>
    public interface IMvxAsyncCommand<T> : IMvxCommand<T>
    {
        Task ExecuteAsync(T parameter);
    }

    /// <summary>
    /// Shared ICommand plumbing: always executable, never raises CanExecuteChanged.
    /// </summary>
    public abstract class MvxCommandBase : IMvxCommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public abstract void Execute(object parameter);
    }

    /// <summary>
    /// Runs an action.
    /// </summary>
    public class MvxCommand : MvxCommandBase
    {
        private readonly Action _execute;

        public MvxCommand(Action execute)
        {
            _execute = execute;
        }

        public override void Execute(object parameter)
        {
            _execute();
        }
    }

    /// <summary>
    /// Runs an action with the typed parameter.
    /// </summary>
    public class MvxCommand<T> : MvxCommandBase, IMvxCommand<T>
    {
        private readonly Action<T> _execute;

        public MvxCommand(Action<T> execute)
        {
            _execute = execute;
        }

        public override void Execute(object parameter)
        {
            _execute((T)parameter);
        }

        public void Execute(T parameter)
        {
            _execute(parameter);
        }
    }

    /// <summary>
    /// Runs an async function; ICommand.Execute starts it without waiting, and a failure surfaces
    /// as from an async void handler.
    /// </summary>
    public class MvxAsyncCommand : MvxCommandBase, IMvxAsyncCommand
    {
        private readonly Func<CancellationToken, Task> _execute;

        public MvxAsyncCommand(Func<Task> execute)
        {
            _execute = token => execute();
        }

        public MvxAsyncCommand(Func<CancellationToken, Task> execute)
        {
            _execute = execute;
        }

        public override async void Execute(object parameter)
        {
            await ExecuteAsync(parameter);
        }

        public Task ExecuteAsync(object parameter = null)
        {
            return _execute(CancellationToken.None);
        }
    }

    /// <summary>
    /// Runs an async function with the typed parameter.
    /// </summary>
    public class MvxAsyncCommand<T> : MvxCommandBase, IMvxAsyncCommand<T>
    {
        private readonly Func<T, Task> _execute;

        public MvxAsyncCommand(Func<T, Task> execute)
        {
            _execute = execute;
        }

        public override async void Execute(object parameter)
        {
            await ExecuteAsync((T)parameter);
        }

        public void Execute(T parameter)
        {
            Execute((object)parameter);
        }

        public Task ExecuteAsync(T parameter)
        {
            return _execute(parameter);
        }
    }
}
