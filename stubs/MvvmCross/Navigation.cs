// Stand-in for the MvvmCross 5.7 navigation service (not served here): the navigation API the
// view models call, URL routes from [assembly: MvxNavigation] (to a view model or a facade), the
// view-model lifecycle in the 5.7 order and awaited results. Showing the pages is left to the
// Forms presenter (MvvmCross.Forms.MvxFormsPagePresenter).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Forms;
using MvvmCross.Platform;
using Xamarin.Forms;

namespace MvvmCross.Core.Navigation
{
    /// <summary>
    /// Shows view models by type or by URL and changes the presentation.
    /// </summary>
    public interface IMvxNavigationService
    {
        Task Navigate<TViewModel>(IMvxBundle presentationBundle = null) where TViewModel : IMvxViewModel;

        Task Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null)
            where TViewModel : IMvxViewModel<TParameter>;

        Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
            where TViewModel : IMvxViewModel<TParameter, TResult>;

        Task Navigate(string path, IMvxBundle presentationBundle = null);

        Task Navigate<TParameter>(string path, TParameter param, IMvxBundle presentationBundle = null);

        Task<bool> CanNavigate(string path);

        bool ChangePresentation(MvxPresentationHint hint);
    }

    /// <summary>
    /// Turns a routed URL (and its named regex groups) into a view-model request.
    /// </summary>
    public interface IMvxNavigationFacade
    {
        Task<MvxViewModelRequest> BuildViewModelRequest(string url, IDictionary<string, string> currentParameters);
    }

    /// <summary>
    /// Routes URLs matching the regex to a view model or an IMvxNavigationFacade.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class MvxNavigationAttribute : Attribute
    {
        public MvxNavigationAttribute(Type viewModelOrFacade, string uriRegex)
        {
            ViewModelOrFacade = viewModelOrFacade;
            UriRegex = uriRegex;
        }

        public Type ViewModelOrFacade { get; }

        public string UriRegex { get; }
    }

    /// <summary>
    /// Builds each view model by constructor injection, runs its lifecycle (Init from bundle,
    /// Init methods, Start, Prepare, Prepare(parameter), Initialize) and hands it to the presenter.
    /// </summary>
    public class MvxNavigationService : IMvxNavigationService
    {
        private readonly MvxFormsPagePresenter _presenter;
        private readonly MvxNavigationAttribute[] _routes;

        public MvxNavigationService(Application formsApplication, Assembly appAssembly)
        {
            _presenter = new MvxFormsPagePresenter(formsApplication);
            _routes = appAssembly.GetCustomAttributes<MvxNavigationAttribute>().ToArray();
        }

        /// <summary>
        /// Raised with each page after it is put on screen.
        /// </summary>
        public event Action<Page> PagePresented
        {
            add => _presenter.PagePresented += value;
            remove => _presenter.PagePresented -= value;
        }

        public Task Navigate<TViewModel>(IMvxBundle presentationBundle = null) where TViewModel : IMvxViewModel
        {
            return Show(typeof(TViewModel), null, null);
        }

        public Task Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null)
            where TViewModel : IMvxViewModel<TParameter>
        {
            return Show(typeof(TViewModel), null, vm => ((IMvxViewModel<TParameter>)vm).Prepare(param));
        }

        public async Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
            where TViewModel : IMvxViewModel<TParameter, TResult>
        {
            var closed = new TaskCompletionSource<object>();
            using (cancellationToken.Register(() => closed.TrySetCanceled()))
            {
                await Show(typeof(TViewModel), null, vm =>
                {
                    ((IMvxViewModelResult<TResult>)vm).CloseCompletionSource = closed;
                    ((IMvxViewModel<TParameter>)vm).Prepare(param);
                });
                try
                {
                    return (TResult)await closed.Task;
                }
                catch (OperationCanceledException)
                {
                    // Closed without a result (back pressed): the caller gets the default.
                    return default(TResult);
                }
            }
        }

        public async Task Navigate(string path, IMvxBundle presentationBundle = null)
        {
            var request = await Route(path);
            if (request != null)
            {
                await Show(request.ViewModelType, request.ParameterValues, null);
            }
        }

        public async Task Navigate<TParameter>(string path, TParameter param, IMvxBundle presentationBundle = null)
        {
            var request = await Route(path);
            if (request != null)
            {
                await Show(request.ViewModelType, request.ParameterValues, vm => ((IMvxViewModel<TParameter>)vm).Prepare(param));
            }
        }

        public Task<bool> CanNavigate(string path)
        {
            return Task.FromResult(_routes.Any(r => Regex.IsMatch(path, r.UriRegex, RegexOptions.IgnoreCase)));
        }

        public bool ChangePresentation(MvxPresentationHint hint)
        {
            _presenter.ChangePresentation(hint);
            return true;
        }

        /// <summary>
        /// The request of the first route matching the path: its named groups become the bundle;
        /// a facade may rewrite both (or answer null: nothing is shown).
        /// </summary>
        private async Task<MvxViewModelRequest> Route(string path)
        {
            foreach (var route in _routes)
            {
                var regex = new Regex(route.UriRegex, RegexOptions.IgnoreCase);
                var match = regex.Match(path);
                if (!match.Success)
                {
                    continue;
                }

                var values = regex.GetGroupNames()
                    .Where(name => !int.TryParse(name, out _) && match.Groups[name].Success)
                    .ToDictionary(name => name, name => match.Groups[name].Value);
                if (!typeof(IMvxNavigationFacade).IsAssignableFrom(route.ViewModelOrFacade))
                {
                    return new MvxViewModelRequest(route.ViewModelOrFacade, new MvxBundle(values), null);
                }

                var facade = (IMvxNavigationFacade)Mvx.IocConstruct(route.ViewModelOrFacade);
                return await facade.BuildViewModelRequest(path, values);
            }

            throw new InvalidOperationException($"No MvxNavigation route matches {path}");
        }

        private async Task Show(Type viewModelType, IDictionary<string, string> parameterValues, Action<IMvxViewModel> prepare)
        {
            var viewModel = (IMvxViewModel)Mvx.IocConstruct(viewModelType);
            var bundle = new MvxBundle(parameterValues);
            viewModel.Init(bundle);
            CallInitMethods(viewModel, bundle);
            viewModel.Start();
            viewModel.Prepare();
            prepare?.Invoke(viewModel);
            await viewModel.Initialize();
            await _presenter.Show(viewModel);
        }

        /// <summary>
        /// Calls the view model's own public Init methods with the bundle values of the same
        /// names (null when missing).
        /// </summary>
        private static void CallInitMethods(IMvxViewModel viewModel, IMvxBundle bundle)
        {
            var methods = viewModel.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == "Init" && m.DeclaringType != typeof(MvxViewModel));
            foreach (var method in methods)
            {
                var arguments = method.GetParameters()
                    .Select(p => bundle.Data.TryGetValue(p.Name, out var value) ? value : null)
                    .ToArray();
                method.Invoke(viewModel, arguments);
            }
        }
    }
}
