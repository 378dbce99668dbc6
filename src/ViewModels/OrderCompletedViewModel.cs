/*
 * Backs the screen that ends an order: confirming it sends navigation back to the root and may ask
 * once for a store review. OkCommand first asks for the pop to root, then checks the rating flag
 * in app settings. Only when the app is not yet rated does it show a localized confirm dialog, and
 * only an accepted dialog opens the store review page and sets the flag. The back button runs the
 * same command, so both ways of leaving follow one path.
 */
using Acr.UserDialogs;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.ViewModels.Hints;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using Renrador.Mobile.Core.ViewModels.Interfaces;
using Renrador.Mobile.Core.ViewModels.Navigation;
using System;
using System.Windows.Input;

namespace Renrador.Mobile.Core.ViewModels
{
    public class OrderCompletedViewModel : BaseViewModel, IBackButtonViewModel
    {
        private readonly ILocalizeService _localizeService;
        private readonly IMvxNavigationService _navigationService;
        private readonly IServerDataHolder _serverDataHolder;
        private readonly IAppManager _appManager;
        private readonly IStoreReview _storeReview;
        private readonly IUserDialogs _userDialogs;
        private readonly IAppSettings _appSettings;



        private CommonNavigation _commonNavigation;
        public CommonNavigation CommonNavigation
        {
            get { return _commonNavigation; }
            private set
            {
                // Equal values return early, so bindings are not told of a change that did not
                // happen.
                if (Equals(_commonNavigation, value))
                    return;

                _commonNavigation = value;
                RaisePropertyChanged(() => CommonNavigation);
            }
        }

        public OrderCompletedViewModel(ILocalizeService localizeService, IMvxNavigationService navigationService, IServerDataHolder serverDataHolder,
             IAppManager appManager, IAppSettings appSettings, CommonNavigation commonNavigation, IStoreReview storeReview, IUserDialogs userDialogs)
        {
            _localizeService = localizeService;
            _navigationService = navigationService;
            _serverDataHolder = serverDataHolder;
            _appManager = appManager;
            _storeReview = storeReview;
            _userDialogs = userDialogs;
            _appSettings = appSettings;
            CommonNavigation = commonNavigation;
        }



        #region Functions

        /// <summary>
        /// A new command is built on each read of this property; it keeps no state of its own, so
        /// every instance behaves the same.
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                return new MvxAsyncCommand(async () =>
                {
                    string message = _localizeService.Translate("OrderCompleted_ReviewApp");
                    string ok = _localizeService.Translate("Ok");
                    string cancel = _localizeService.Translate("Cancel");

                    // The pop to root is requested before the rating check, so it happens whether
                    // the dialog is skipped, cancelled or accepted.
                    _navigationService.ChangePresentation(new MvxPopToRootPresentationHint());

                    if (!_appSettings.IsAlreadyAppRated)
                    {
                        var result = await this._userDialogs.ConfirmAsync(message, null, ok, cancel);
                        if (result)
                        {
                            _storeReview.OpenStoreReviewPage();
                            // Cancelling leaves the flag unset, so the prompt is offered again the
                            // next time this command runs.
                            _appSettings.IsAlreadyAppRated = true;
                        }
                    }
                });
            }
        }

        #endregion

        #region IBackButton

        public bool OnBackButtonPressed()
        {
            // Execute starts the async command without waiting for the dialog, and the method
            // returns true right away.
            OkCommand.Execute(null);
            return true;
        }
        #endregion
    }
}
