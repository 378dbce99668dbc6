/*
 * Root view model shown at app start. Its constructor subscribes to connectivity changes. Losing
 * internet access puts up a loading overlay with a translated message, and regaining access hides
 * it. After start, it navigates to the master page and then to the category selector.
 */
using Acr.UserDialogs;
using MvvmCross.Core.Navigation;
using Renrador.Mobile.Core.Services.Interfaces;
using System;
using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Services;
using MvvmCross.Platform.Platform;
using PCLCrypto;
using Xamarin.Essentials;

namespace Renrador.Mobile.Core.ViewModels
{
    public class RootViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IServerDataHolder _serverDataHolder;
        private readonly IFileUploadManager _fileUploadManager;
        private readonly IUserDialogs _userDialogs;
        private readonly ILocalizeService _localizeService;
        private readonly IConnectivity _connectivity;
        private readonly IAppManager _appManager;
        private readonly IOrderManager _orderManager;
        private readonly IAppSettings _appSettings;
        private readonly IMvxTrace _mvxTrace;

        public RootViewModel(IMvxNavigationService navigationService,
                             ILocalizeService localizeService,
                             IUserDialogs userDialogs,
                             IServerDataHolder serverDataHolder,
                             IFileUploadManager fileUploadManager,
                             IConnectivity connectivity,
                             IAppManager appManager,
                             IAppSettings appSettings, 
                             IOrderManager orderManager,
                             IMvxTrace mvxTrace)
        {
            _navigationService = navigationService;
            _localizeService = localizeService;
            _userDialogs = userDialogs;
            _serverDataHolder = serverDataHolder;
            _fileUploadManager = fileUploadManager;
            _connectivity = connectivity;
            _appSettings = appSettings;
            _appManager = appManager;
            _orderManager = orderManager;
            _mvxTrace = mvxTrace;

            // Only later changes reach the handler; the connection state at construction time is
            // not read here.
            _connectivity.ConnectivityChanged += CrossConnectivity_ConnectivityChanged;            
        }        

        private void CrossConnectivity_ConnectivityChanged(Xamarin.Essentials.ConnectivityChangedEventArgs e)
        {
            try
            {
                // Only full Internet access hides the overlay; every other NetworkAccess value,
                // such as ConstrainedInternet, Local or None, shows it.
                if (e.NetworkAccess == NetworkAccess.Internet)
                {
                    _userDialogs.HideLoading();
                    return;
                }
                _userDialogs.ShowLoading(_localizeService.Translate("Main_NoInternet_Message"));
            }
            catch (Exception ex)
            {
                // Failures in the dialog or translation calls are traced at error level with their
                // stack and swallowed, so they do not escape the event handler.
                _mvxTrace.Trace(MvvmCross.Platform.Platform.MvxTraceLevel.Error, $"{nameof(CrossConnectivity_ConnectivityChanged)}", $"{ex.ToStringWithStack()}");
            }
        }
        
        /// <summary>
        /// The root page is shown first; the menu and the first screen go into it.
        /// </summary>
        public override async void PostStart()
        {
            base.PostStart();
            await NavigateToMainPagesAsync();
        }

        private async Task NavigateToMainPagesAsync()
        {
            // The master page navigation is awaited first, so the category selector is navigated
            // to only after it completes.
            await _navigationService.Navigate<MasterViewModel>();
            await _navigationService.Navigate<CategorySelectorViewModel>();
        }
    }
}
