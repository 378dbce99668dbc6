/*
 * The view model for the category list screen: Start shows cached or built-in categories at once,
 * and PostStart then loads server data, offers to resume an interrupted upload, loads delivery
 * countries and selects the current one, which in turn fetches that country's categories. Changing
 * the country asks before clearing a non-empty order. The bottom toolbar values are all derived
 * from the order manager and the stored payment state and are not tracked by themselves, so
 * RaiseCurrentOrderPropertiesChanged must run after anything that changes the order or payment.
 * ApprovePaymentCommand resumes a stored payment that has not yet expired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.Platform;
using Renrador.Mobile.Core.Exceptions;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.PaymentModules;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using Renrador.Mobile.Core.ViewModels.Navigation;
using static Renrador.Mobile.Core.ViewModels.Navigation.ViewModelNavigation;
using Serilog;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.ViewModels
{
    public class CategorySelectorViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IAppSettings _settings;
        private readonly IServerDataHolder _serverDataHolder;
        private readonly IFileUploadManager _fileUploadManager;
        private readonly IUserDialogs _userDialogs;
        private readonly ILocalizeService _localizeService;
        private readonly IAppManager _appManager;
        private readonly IOrderManager _orderManager;
        private readonly IAppSettings _appSettings;
        private readonly IMvxTrace _mvxTrace;
        private readonly IPaymentManager _paymentManager;
        private CommonNavigation _commonNavigation;
        private List<CategoryViewModel> _categories;
        private List<CountryViewModel> _deliveryCountries;
        /// <summary>
        /// Backing field of SelectedDeliveryCountry; writing it directly skips the country switch
        /// and the category reload that the property setter triggers.
        /// </summary>
        public CountryViewModel _selectedDeliveryCountry;

        /// <summary>
        /// Static, so one value is shared by every instance; it is set to true only at the end of
        /// PostStart.
        /// </summary>
        public static bool Loaded { get; set; }

        public CommonNavigation CommonNavigation
        {
            get => _commonNavigation;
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

        /// <summary>
        /// Static flag that is true between ViewAppearing and ViewDisappearing.
        /// </summary>
        public static bool IsShowing { get; set; }

        /// <summary>
        /// Recomputed from the order items on every read, which is why it needs an explicit change
        /// notification after the order changes.
        /// </summary>
        public double TotalPrice => PhotoRowCollectionHelper.GetTotalPrintCost(_orderManager.GetOrderItems());

        public bool HasOrderItems => _orderManager.AnyOrderItems();

        /// <summary>
        /// True only when a payment state is stored and its expiry is still later than the local
        /// time now.
        /// </summary>
        public bool HasNotApprovedPayment => _appSettings.PaymentState != null && _appSettings.PaymentState.Expired > DateTime.Now;

        public bool NeedToShowBottomToolbar => HasOrderItems || HasNotApprovedPayment;

        /// <summary>
        /// A new command is built on each read. Categories flagged IsNeedPrintTypeSelector go to
        /// the print type screen, and all others go straight to the price screen; for example,
        /// Souvenirs (Id 3) opens PrintTypeSelector with CategoryId 3, while Photo printing (Id 1)
        /// opens PriceSelector.
        /// </summary>
        public ICommand SelectedItemExecuteCommand => new MvxAsyncCommand<ItemTappedEventArgs>(async args =>
        {
            var category = (CategoryViewModel) args.Item;

            if (category.IsNeedPrintTypeSelector)
            {
                await _navigationService.Navigate<PrintTypeSelectorViewModel, PrintTypeSelectorParam>(new PrintTypeSelectorParam {CategoryId = category.Id});
                return;
            }

            await _navigationService.Navigate<PriceSelectorViewModel, PriceSelectorParam>(new PriceSelectorParam {CategoryId = category.Id});
        });

        public List<CategoryViewModel> Categories
        {
            get => _categories;
            set
            {
                if (Equals(_categories, value))
                {
                    return;
                }

                _categories = value;
                RaisePropertyChanged(() => Categories);
            }
        }

        public List<CountryViewModel> DeliveryCountries
        {
            get => _deliveryCountries;
            set
            {
                if (Equals(_deliveryCountries, value))
                {
                    return;
                }

                _deliveryCountries = value;
                RaisePropertyChanged(() => DeliveryCountries);
            }
        }

        public CountryViewModel SelectedDeliveryCountry
        {
            get => _selectedDeliveryCountry;
            set
            {
                if (Equals(_selectedDeliveryCountry, value))
                {
                    return;
                }

                // The helper is async void, so the setter returns before any confirmation or load
                // finishes; if the user cancels, the field keeps the old country and the
                // notification below makes the bound picker show that value again.
                SetSelectedDeliveryCountry(value);
                RaisePropertyChanged(() => SelectedDeliveryCountry);
            }
        }

        private async void SetSelectedDeliveryCountry(CountryViewModel country)
        {
            // The first selection (field still null) and re-selecting the same country skip the
            // confirmation; an empty order also skips it.
            if (_selectedDeliveryCountry != null && _selectedDeliveryCountry != country)
            {
                if (_orderManager.GetOrderItems().Any())
                {
                    var confirmed = await _userDialogs.ConfirmAsync(_localizeService.Translate("Category_ChangingCountryWillClearOrder"), okText: _localizeService.Translate("Ok"),
                        cancelText: _localizeService.Translate("Cancel"));

                    if (!confirmed)
                    {
                        return;
                    }

                    // The cleared order is saved before the toolbar values are refreshed, so they
                    // read the emptied order.
                    _orderManager.ClearOrderItems();
                    await _orderManager.SaveOrderManagerStateAsync();
                    RaiseCurrentOrderPropertiesChanged();
                }
            }

            IsBusy = true;
            // The country is stored and the server data holder is switched before categories are
            // fetched, so if the fetch fails the new country remains selected.
            _selectedDeliveryCountry = country;
            RaisePropertyChanged(() => SelectedDeliveryCountry);
            _serverDataHolder.SwitchCountry(country);

            List<CategoryViewModel> categories;
            try
            {
                categories = await _serverDataHolder.GetCategoriesAsync();
            }
            catch (Exception ex)
            {
                // The list shown stays as it was, and the user is told the server failed.
                _mvxTrace.Trace(MvxTraceLevel.Error, "CategorySelector", ex.Message, ex);
                IsBusy = false;
                await _userDialogs.AlertAsync(_localizeService.Translate("ServerNotAccessible_Message"));
                return;
            }

            // Server categories are sorted ascending by Sorting and cached in app settings, which
            // is where Start looks for them on the next run.
            Categories = categories.OrderBy(o => o.Sorting).ToList();
            _appSettings.Categories = Categories;

            IsBusy = false;

            // An empty list means the server offers no categories for this country; the alert
            // names the country in its native language.
            if (!Categories.Any())
            {
                await _userDialogs.AlertAsync(string.Format(_localizeService.Translate("CategorySelector_CountryDoesntSupported"), country.NameInNativeLanguage));
            }
        }

        public CategorySelectorViewModel(IMvxNavigationService navigationService, ILocalizeService localizeService, IUserDialogs userDialogs, IAppSettings settings,
            IServerDataHolder serverDataHolder, IFileUploadManager fileUploadManager, IAppManager appManager, IAppSettings appSettings,
            IOrderManager orderManager, IMvxTrace mvxTrace, CommonNavigation commonNavigation, IPaymentManager paymentManager)
        {
            _navigationService = navigationService;
            _localizeService = localizeService;
            _userDialogs = userDialogs;
            _settings = settings;
            _serverDataHolder = serverDataHolder;
            _fileUploadManager = fileUploadManager;
            _appSettings = appSettings;
            _appManager = appManager;
            _orderManager = orderManager;
            _mvxTrace = mvxTrace;
            _paymentManager = paymentManager;
            // Assigned through the property, so the change notification fires.
            CommonNavigation = commonNavigation;
        }

        public override void Start()
        {
            base.Start();

            // The categories cached by the last successful load are preferred. Otherwise, five
            // built-in categories are added here already in Sorting order (1, 2, 3, 6, 8), so the
            // Ids are not sequential.
            Categories = _appSettings.Categories;

            if (Categories == null)
            {
                Categories = new List<CategoryViewModel>();

                Categories.Add(new CategoryViewModel { Id = 1, Name = _localizeService.Translate("Category_PhotoPrinting"), ImageUrl = "/src/assets/images/printcategories/photos.png", Sorting = 1});
                Categories.Add(new CategoryViewModel { Id = 3, Name = _localizeService.Translate("Category_Souvenirs"), ImageUrl = "/src/assets/images/printcategories/souvenirs.png", IsNeedPrintTypeSelector = true, Sorting = 2});
                Categories.Add(new CategoryViewModel { Id = 2, Name = _localizeService.Translate("Category_Magnets"), ImageUrl = "/src/assets/images/printcategories/magnets.png", Sorting = 3});
                Categories.Add(new CategoryViewModel { Id = 6, Name = _localizeService.Translate("Category_InteriorDecoration"), ImageUrl = "/src/assets/images/printcategories/decor.png", IsNeedPrintTypeSelector = true, Sorting = 6});
                Categories.Add(new CategoryViewModel { Id = 4, Name = _localizeService.Translate("Category_LargeAndWideFormatPrinting"), ImageUrl = "/src/assets/images/printcategories/docs.png", IsNeedPrintTypeSelector = true, Sorting = 8});
            }
        }

        /// <summary>
        /// Runs the startup sequence in order: server init, the pending-upload prompt, the country
        /// list, the country selection, and then deep links. IsBusy stays true until the end.
        /// </summary>
        public override async void PostStart()
        {
            base.PostStart();
            IsBusy = true;

            try
            {
                await _serverDataHolder.InitAsync();
            }
            catch (ConnectionIssueException)
            {
                // Without a server connection, the user is alerted and the app is closed.
                await _userDialogs.AlertAsync(_localizeService.Translate("ServerNotAccessible_Message"));
                _appManager.CloseApp();
            }
            catch (NotSupportedAPIException ex)
            {
                // The API version is not supported: the update URL carried by the exception is
                // opened before the app closes.
                await _userDialogs.AlertAsync(_localizeService.Translate("Main_NotSupportedAPI_Message"));
                Device.OpenUri(new Uri(ex.UpdateUrl));
                _appManager.CloseApp();
            }

            if (_appSettings.IsInUploadingProcess)
            {
                // The flag is cleared before asking, so the prompt appears at most once per
                // interrupted upload, whatever the answer.
                _appSettings.IsInUploadingProcess = false;
                var finishOrder = await _userDialogs.ConfirmAsync(_localizeService.Translate("CategorySelector_GoToFinishOrder"), okText: _localizeService.Translate("Ok"), cancelText: _localizeService.Translate("Cancel"));

                if (finishOrder)
                {
                    CommonNavigation.MakeOrderCommand.Execute(null);
                }
            }

            DeliveryCountries = await _serverDataHolder.GetDeliveryCountriesAsync();

            var country = await _serverDataHolder.GetDeliveryCountryAsync();

            // After a 100 ms delay, the country is set through the property so the category load
            // and the confirmation logic run; then the order items are checked against the server
            // products and the toolbar is refreshed.
            await Task.Delay(100).ContinueWith(a =>
            {
                SelectedDeliveryCountry = country;
                ValidateProduct();
                RaiseCurrentOrderPropertiesChanged();
            });

            // Deep links are handled only after the country and categories have been set up.
            await CommonNavigation.NavigateToLastDeepLink();

            Loaded = true;
            IsBusy = false;
        }

        /// <summary>
        /// Checks the saved order against current server data: first, any item whose product Id is
        /// no longer offered; then, items whose files have lost their FileInfo.
        /// </summary>
        private async void ValidateProduct()
        {
            var products = await _serverDataHolder.GetProductsAsync();

            // A single order item whose product is missing from the product list clears the
            // whole cart, not just that item.
            foreach (var item in _orderManager.GetOrderItems())
            {
                if (products.FirstOrDefault(r => r.Id == item.Product.Id) == null)
                {
                    _orderManager.ClearOrderItems();
                    await _orderManager.SaveOrderManagerStateAsync();
                    _userDialogs.Toast(_localizeService.Translate("CategorySelector_PriceWasChangedOrderCleaned"));
                    return;
                }
            }

            // Only items with at least one file whose FileInfo is null are removed; the rest of
            // the order is kept and saved.
            var ordersWithoutFiles = _orderManager.GetOrderItems().Where(w => w.Files.Any(a => a.FileInfo == null));

            if (ordersWithoutFiles.Any())
            {
                _orderManager.RemoveOrderItems(r => ordersWithoutFiles.Contains(r));
                await _orderManager.SaveOrderManagerStateAsync();
                await _userDialogs.AlertAsync(_localizeService.Translate("CategorySelector_FilesWasDeleted"));
            }
        }

        /// <summary>
        /// Re-raising on each appearance makes the toolbar reflect order changes made while another
        /// screen was shown.
        /// </summary>
        public override void ViewAppearing()
        {
            base.ViewAppearing();
            RaiseCurrentOrderPropertiesChanged();
            IsShowing = true;
        }

        public override void ViewDisappearing()
        {
            base.ViewDisappearing();
            IsShowing = false;
        }

        /// <summary>
        /// Resumes a stored, unexpired payment using the payment and delivery type Ids saved with
        /// it, together with the stored order result.
        /// </summary>
        public ICommand ApprovePaymentCommand => new MvxAsyncCommand(async () =>
        {
            if (!HasNotApprovedPayment)
            {
                return;
            }

            IsBusy = true;

            var paymentTypes = await _serverDataHolder.GetPaymentTypesAsync();
            var deliveryTypes = await _serverDataHolder.GetDeliveryTypesAsync();
            var paymentType = paymentTypes.FirstOrDefault(f => f.Id == _appSettings.PaymentState.PaymentTypeId);
            var deliveryType = deliveryTypes.FirstOrDefault(f => f.Id == _appSettings.PaymentState.DeliveryTypeId);

            // If either stored type is no longer returned by the server, the payment cannot be
            // resumed; the user is told, and the busy state is cleared.
            if (paymentType == null || deliveryType == null)
            {
                await _userDialogs.AlertAsync(_localizeService.Translate("PaymentMethod_NotAllowed"));
                IsBusy = false;
                return;
            }

            // The payment module is chosen by the payment and delivery type pair.
            var paymentModule = _paymentManager.Get(paymentType, deliveryType);
            var orderResult = _appSettings.PaymentState.OrderResult;
            var result = await paymentModule.ApprovePaymentAsync(orderResult);

            switch (result.Status)
            {
                case PaymentStatus.Success:
                    // Only items of the approved order's OrderId are cleared, and the state is
                    // saved before moving to the completion screen.
                    _orderManager.ClearOrderItems(orderResult.OrderId);
                    await _orderManager.SaveOrderManagerStateAsync();
                    await _navigationService.Navigate<OrderCompletedViewModel>();
                    break;
                case PaymentStatus.Error:
                    await _userDialogs.AlertAsync(_localizeService.Translate("PaymentMethod_UnexpectedException"));

                    var paymentState = _appSettings.PaymentState;
                    if (paymentState != null)
                    {
                        // On error, the stored payment gets a fresh one-hour window from now and
                        // is written back through the PaymentState setter, so
                        // HasNotApprovedPayment stays true and the user can retry. Statuses other
                        // than Success and Error change nothing.
                        paymentState.Expired = DateTime.Now.AddHours(1);
                        _appSettings.PaymentState = paymentState;
                    }

                    break;
            }

            RaiseCurrentOrderPropertiesChanged();
            IsBusy = false;
        });

        /// <summary>
        /// Raises the four derived toolbar properties together, since none of them notifies on its
        /// own.
        /// </summary>
        private void RaiseCurrentOrderPropertiesChanged()
        {
            RaisePropertyChanged(() => HasNotApprovedPayment);
            RaisePropertyChanged(() => TotalPrice);
            RaisePropertyChanged(() => HasOrderItems);
            RaisePropertyChanged(() => NeedToShowBottomToolbar);
        }
    }
}
