/*
 * Backs the drawer menu. It exposes order summary values that are computed from the order manager
 * and app settings each time they are read. It also holds store links filled in from server
 * version info after startup, and commands to email support or open the last order's details in an
 * in-app browser. The summary properties raise no change notifications of their own, so
 * ViewAppearing and the drawer handler re-raise them to make bound views read current values. The
 * URL and navigation setters notify only when the value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.Platform;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Services;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using Renrador.Mobile.Core.ViewModels.Navigation;
using Xamarin.Forms;
using static Renrador.Mobile.Core.ViewModels.Navigation.ViewModelNavigation;

namespace Renrador.Mobile.Core.ViewModels
{
    public class MasterViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IAppSettings _settings;
        private readonly IServerDataHolder _serverDataHolder;
        private readonly IUserDialogs _userDialogs;
        private readonly ILocalizeService _localizeService;
        private readonly IAppManager _appManager;
        private readonly IOrderManager _orderManager;
        private readonly IAppSettings _appSettings;
        private readonly IMvxTrace _mvxTrace;
        private readonly IEmailSender _emailSender;
        private readonly DrawerManager _drawerManager;

        /// <summary>
        /// GetTotalPrintCost runs over the current order items on every read, so no total is cached
        /// here.
        /// </summary>
        public double TotalPrice => _orderManager.GetOrderItems().GetTotalPrintCost();

        public bool HasOrderItems => _orderManager.AnyOrderItems();

        /// <summary>
        /// Hidden while the category selector is showing; in that case IsShowOrderSection depends
        /// only on whether any order items exist.
        /// </summary>
        public bool IsShowAddAnotherSouvenir => !CategorySelectorViewModel.IsShowing;

        public bool IsShowOrderSection => IsShowAddAnotherSouvenir || HasOrderItems;

        /// <summary>
        /// A stored zero means there is no last order and maps to null, while any other value
        /// passes through: 0 gives null, 42 gives 42.
        /// </summary>
        public int? LastOrderId => _appSettings.LastOrderId != 0 ? _appSettings.LastOrderId : (int?)null;

        private string _iosAppStoreUrl;
        public string IosAppStoreUrl
        {
            get => _iosAppStoreUrl;
            set
            {
                // An unchanged value returns early, so no PropertyChanged is raised; the other two
                // URL setters follow the same rule.
                if (string.Equals(_iosAppStoreUrl, value))
                {
                    return;
                }
                _iosAppStoreUrl = value;
                RaisePropertyChanged(() => IosAppStoreUrl);
            }
        }

        private string _androidGooglePlayUrl;
        public string AndroidGooglePlayUrl
        {
            get => _androidGooglePlayUrl;
            set
            {
                if (string.Equals(_androidGooglePlayUrl, value))
                {
                    return;
                }
                _androidGooglePlayUrl = value;
                RaisePropertyChanged(() => AndroidGooglePlayUrl);
            }
        }

        private string _windowsStoreUrl;
        public string WindowsStoreUrl
        {
            get => _windowsStoreUrl;
            set
            {
                if (string.Equals(_windowsStoreUrl, value))
                {
                    return;
                }
                _windowsStoreUrl = value;
                RaisePropertyChanged(() => WindowsStoreUrl);
            }
        }

        private CommonNavigation _commonNavigation;
        public CommonNavigation CommonNavigation
        {
            get => _commonNavigation;
            // Only the constructor sets this, from the injected instance.
            private set
            {
                if (Equals(_commonNavigation, value))
                {
                    return;
                }
                _commonNavigation = value;
                RaisePropertyChanged(() => CommonNavigation);
            }
        }

        public MasterViewModel(
            IMvxNavigationService navigationService,
            ILocalizeService localizeService,
            IUserDialogs userDialogs,
            IAppSettings settings,
            IServerDataHolder serverDataHolder,
            IAppManager appManager,
            IAppSettings appSettings,
            IOrderManager orderManager,
            IMvxTrace mvxTrace,
            IEmailSender emailSender,
            CommonNavigation commonNavigation,
            DrawerManager drawerManager)
        {
            _navigationService = navigationService;
            _localizeService = localizeService;
            _userDialogs = userDialogs;
            _settings = settings;
            _serverDataHolder = serverDataHolder;
            _appSettings = appSettings;
            _appManager = appManager;
            _orderManager = orderManager;
            _mvxTrace = mvxTrace;
            _emailSender = emailSender;
            _drawerManager = drawerManager;
            CommonNavigation = commonNavigation;
            // The drawer's visibility changes drive the summary refresh through this handler.
            _drawerManager.IsPresentedChanged += _drawerManager_IsPresentedChanged;
        }

        public override async void PostStart()
        {
            base.PostStart();
            // The URL setters below run only after this awaited call returns, so bound links stay
            // empty until then.
            VersionInfoViewModel versionInfo = await _serverDataHolder.GetVersionInfoAsync();

            // The "{countryCode}" placeholder is replaced with the current region's two-letter
            // code; for a region whose code is "DE", the result is a URL for that country's store.
            IosAppStoreUrl = versionInfo.IosAppStoreCountyUrl.Replace("{countryCode}", _localizeService.CurrentRegionInfo.TwoLetterISORegionName);
            AndroidGooglePlayUrl = versionInfo.AndroidGooglePlayUrl;
            WindowsStoreUrl = versionInfo.WindowsStoreUrl;
        }

        /// <summary>
        /// Reading this property builds a new command instance each time.
        /// </summary>
        public ICommand WriteToSupportCommand => new MvxAsyncCommand(async () =>
        {
            string supportMail = "support@photoshop-app.example";

            // A stored order id of zero becomes an empty string in the translated subject format,
            // while 42 becomes "42".
            string orderId = _appSettings.LastOrderId == 0 ? "" : _appSettings.LastOrderId.ToString();
            await _emailSender.SendEmailAsync(string.Format(_localizeService.Translate("Master_WriteToSupportSubject"), orderId), "", new List<string>() { supportMail });
        });

        public ICommand Master_OpenOrderDetailsCommand => new MvxAsyncCommand(async () =>
        {
            // The drawer is hidden before the browser page is pushed.
            _drawerManager.HideDrawer();
            // Built from the backend URL, locale path, last order id and user id; for order 42 and
            // user 7 the result is "{BackendApiUrl}/{locale path}/orders/42/7".
            string orderDetails = string.Format("{0}/{1}/orders/{2}/{3}", _settings.BackendApiUrl, _localizeService.GetLocalePathString(), _appSettings.LastOrderId, _appSettings.UserId);
            string title = _localizeService.Translate("Master_OrderDetails");
            WebBrowserViewModelParams @params = new WebBrowserViewModelParams { Url = orderDetails, Title = title };

            // The navigation is awaited with WebBrowserViewModelResult as its result type.
            await _navigationService.Navigate<WebBrowserViewModel, WebBrowserViewModelParams, WebBrowserViewModelResult>(@params);
        });

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // These notifications make bound views re-read the computed values, which may have
            // changed while another page was showing.
            RaisePropertyChanged(() => TotalPrice);
            RaisePropertyChanged(() => HasOrderItems);
            RaisePropertyChanged(() => IsShowAddAnotherSouvenir);
            RaisePropertyChanged(() => IsShowOrderSection);
            RaisePropertyChanged(() => LastOrderId);
        }

        private void _drawerManager_IsPresentedChanged(object sender, bool e)
        {
            // The values are refreshed only when the event reports true; a false value does
            // nothing.
            if (e)
            {
                RaisePropertyChanged(() => TotalPrice);
                RaisePropertyChanged(() => HasOrderItems);
                RaisePropertyChanged(() => IsShowAddAnotherSouvenir);
                RaisePropertyChanged(() => IsShowOrderSection);
                RaisePropertyChanged(() => LastOrderId);
            }
        }
    }
}
