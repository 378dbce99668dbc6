/*
 * Gathers app-wide navigation actions as commands for the drawer menu and other screens. Most
 * commands first hide the drawer through the shared DrawerManager, then navigate with the
 * MvvmCross navigation service. The two web-page commands build a localized site URL and open it
 * in WebBrowserViewModel. NavigateToLastDeepLink consumes the deep link stored in IAppSettings,
 * routing it to a registered view model when possible and otherwise to the in-app browser.
 */
using Acr.UserDialogs;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.ViewModels.Hints;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Services;
using Renrador.Mobile.Core.Services.Interfaces;
using System;
using System.Windows.Input;
using Renrador.Mobile.Core.ViewModels.Navigation;
using static Renrador.Mobile.Core.ViewModels.Navigation.ViewModelNavigation;
using Xamarin;
using Xamarin.Forms;
namespace Renrador.Mobile.Core.ViewModels.Navigation
{
    public class CommonNavigation
    {
        #region Ctor

        private readonly IMvxNavigationService _navigationService;
        private readonly ILocalizeService _localizeService;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        private readonly DrawerManager _drawerManager;

        public CommonNavigation(IMvxNavigationService navigationService,
                                  ILocalizeService localizeService,
                                  IAppSettings appSettings,
                                  IUserDialogs userDialogs,
                                  DrawerManager drawerManager)
        {
            _navigationService = navigationService;
            _localizeService = localizeService;
            _appSettings = appSettings;
            _userDialogs = userDialogs;
            _drawerManager = drawerManager;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each command property is expression-bodied, so every read builds a new command instance.
        /// </summary>
        public ICommand MakeOrderCommand => new MvxAsyncCommand(async () =>
        {
            _drawerManager.HideDrawer();
            await _navigationService.Navigate<OrderReviewViewModel>();
        });

        public ICommand OpenDeliveriesPageCommand => new MvxAsyncCommand(async () =>
        {
            _drawerManager.HideDrawer();
            // Built from WebUrl, the locale path and the page segment; for a locale path of "en"
            // this gives WebUrl + "/en/deliveries".
            var url = $"{_appSettings.WebUrl}/{_localizeService.GetLocalePathString()}/deliveries";
            var title = _localizeService.Translate("DeliveryMethod_DetailsBrowserTitle");
            await _navigationService.Navigate<WebBrowserViewModel, WebBrowserViewModelParams>(new WebBrowserViewModelParams()
            {
                Url = url,
                Title = title
            });
        });

        public ICommand OpenAboutUsPageCommand => new MvxAsyncCommand(async () =>
        {
            _drawerManager.HideDrawer();
            var url = $"{_appSettings.WebUrl}/{_localizeService.GetLocalePathString()}/about";
            var title = _localizeService.Translate("AboutUs_DetailsBrowserTitle");
            await _navigationService.Navigate<WebBrowserViewModel, WebBrowserViewModelParams>(new WebBrowserViewModelParams()
            {
                Url = url,
                Title = title
            });
        });

        public ICommand OpenUrlCommand => new MvxCommand<string>(url =>
        {
            _drawerManager.HideDrawer();
            // The string must be an absolute URI, or the Uri constructor throws; by that point the
            // drawer has already been hidden.
            Device.OpenUri(new Uri(url));
        });

        /// <summary>
        /// Asks a localized yes/no question first and goes on to the category selector only when
        /// the user confirms; cancelling leaves the current screen as it is.
        /// </summary>
        public ICommand GoToCategorySelectorCommand => new MvxAsyncCommand(async () =>
        {
            var mess = _localizeService.Translate("PhotoList_AddAnotherSouvenirQuestion");
            var ok = _localizeService.Translate("Ok");
            var cancel = _localizeService.Translate("Cancel");
            if (await _userDialogs.ConfirmAsync(mess, okText: ok, cancelText: cancel))
            {
                OpenCategorySelectorPageCommand.Execute(null);
            }
        });

        public ICommand OpenCategorySelectorPageCommand => new MvxCommand(() =>
        {
            _drawerManager.HideDrawer();
            // Pops the navigation stack back to its root rather than pushing a new page.
            _navigationService.ChangePresentation(new MvxPopToRootPresentationHint(true));                       
        });

        #endregion

        /// <summary>
        /// Does nothing when no deep link is stored. A link that the navigation service can route
        /// opens its view model; any other link opens in the in-app browser, with the raw link used
        /// as both URL and title.
        /// </summary>
        public async System.Threading.Tasks.Task NavigateToLastDeepLink()
        {
            if (string.IsNullOrEmpty(_appSettings.LastDeepLink)) return;

            try
            {
                if(await _navigationService.CanNavigate(_appSettings.LastDeepLink))
                {
                    await _navigationService.Navigate(_appSettings.LastDeepLink);
                    return;
                }

                await _navigationService.Navigate<WebBrowserViewModel, WebBrowserViewModelParams>(new WebBrowserViewModelParams()
                {
                    Url = _appSettings.LastDeepLink,
                    Title = _appSettings.LastDeepLink
                });
            }
            finally
            {
                // Cleared in finally so the stored link is attempted only once, even when
                // navigation throws.
                _appSettings.LastDeepLink = null;
            }
        }
     }
}
