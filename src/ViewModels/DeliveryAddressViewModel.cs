/*
 * Collects the buyer's contact and delivery address before an order moves on to file upload and
 * payment, and works out the delivery and packing charges shown with it. Prepare takes the
 * selected order items and delivery type, computes the print total, and fills the address form
 * from values saved in app settings. The cost getters derive their amounts from the delivery type,
 * the print total and per-supplier weights; the separate packing charge is computed once and then
 * cached. NextCommand validates the form and the agreement, saves the entries to app settings and
 * the server, and on success navigates onward with the order and both totals.
 */
using Acr.UserDialogs;
using System;
using MvvmCross.Core.ViewModels;
using Renrador.Mobile.Core.Model;
using System.Collections.Generic;
using Renrador.Mobile.Core.Swagger;
using MvvmCross.Core.Navigation;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.ViewModels.Navigation;
using System.Linq;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.ViewModels.Interfaces;
using Microsoft.AppCenter.Analytics;
using System.Windows.Input;

namespace Renrador.Mobile.Core.ViewModels
{
    public class DeliveryAddressViewModel : BaseViewModel<Tuple<List<OrderItemModel>, DeliveryTypeViewModel>>, IBackButtonViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IUserDialogs _userDialogs;
        private readonly IServerDataHolder _serverDataHolder;
        private readonly ILocalizeService _localizeService;
        private readonly ITemporaryUsersSwaggerClient _usersSwaggerClient;
        private readonly IAppSettings _appSettings;
        private readonly INotificationManager _notificationManager;

        private List<OrderItemModel> _selectedPhotos;
        private DeliveryTypeViewModel _deliveryType;
        private double _weight;
        private bool isUserAgreementApproved;
        private DeliveryAddressModel _deliveryAddressItem;
        private double _totalPrintCost;

        public double Weight
        {
            get => _weight;
            set
            {
                if (_weight == value)
                    return;

                _weight = value;
                RaisePropertyChanged(() => Weight);
            }
        }

        public bool IsUserAgreementApproved
        {
            get => isUserAgreementApproved;
            set
            {
                if (isUserAgreementApproved == value)
                    return;

                isUserAgreementApproved = value;
                RaisePropertyChanged(() => IsUserAgreementApproved);
            }
        }

        public DeliveryAddressModel DeliveryAddressItem
        {
            get => _deliveryAddressItem;
            set
            {
                if (Equals(_deliveryAddressItem, value))
                    return;

                _deliveryAddressItem = value;
                RaisePropertyChanged(() => DeliveryAddressItem);
            }
        }

        /// <summary>
        /// Private, yet still announced along with the three costs derived from it. A value equal
        /// to the current one returns early and raises nothing, and that includes a first total of
        /// 0.
        /// </summary>
        private double TotalPrintCost
        {
            get => _totalPrintCost;
            set
            {
                if (_totalPrintCost == value)
                    return;

                _totalPrintCost = value;
                RaisePropertyChanged(() => TotalDeliveryCost);
                RaisePropertyChanged(() => TotalCost);
                RaisePropertyChanged(() => PackingCostApart);
                RaisePropertyChanged(() => TotalPrintCost);
            }
        }

        /// <summary>
        /// Recomputed on every read. Free delivery for the current print total gives 0. If the
        /// client pays for delivery, the charge is the delivery price plus the packing price over
        /// the weights grouped by supplier, e.g. 300 + 50 = 350. Otherwise only the separate
        /// packing charge from PackingCostApart counts.
        /// </summary>
        public double TotalDeliveryCost
        {
            get
            {
                double cost = 0;
                if (!_deliveryType.IsFreeDelivery(TotalPrintCost))
                {
                    if (_deliveryType.PaymentSide == DeliveryTypeViewModelPaymentSide.Client)
                    {
                        var deliveryWeightBySupplier = PhotoRowCollectionHelper
                            .GetDeliveryWeightBySupplier(_selectedPhotos);

                        cost = _deliveryType.GetDeliveryPrice(deliveryWeightBySupplier);
                        cost += _deliveryType.GetPackingPrice(deliveryWeightBySupplier);
                    }
                    else
                    {
                        cost += PackingCostApart;
                    }
                }

                return cost;
            }
        }

        /// <summary>
        /// Print total plus delivery charge: a print total of 1000 with the 350 above gives 1350.
        /// </summary>
        public double TotalCost => TotalPrintCost + TotalDeliveryCost;

        public double PackingCostApart
        {
            get
            {
                // Cached: the first read replaces the -1 marker with 0 or a computed price. Later
                // reads return that value without looking at the items or the print total again,
                // even after TotalPrintCost changes.
                if (_packingCostApart > -1)
                    return _packingCostApart;

                _packingCostApart = 0;
                if (!_deliveryType.IsFreeDelivery(TotalPrintCost))
                {
                    // When someone other than the client pays for delivery and the delivery type
                    // puts packing on the supplier, packing is priced over all selected items.
                    if (_deliveryType.PaymentSide != DeliveryTypeViewModelPaymentSide.Client
                        && _deliveryType.PackingPaymentSide == DeliveryTypeViewModelPackingPaymentSide.Supplier)
                    {
                        var deliveryWeightBySupplier = PhotoRowCollectionHelper
                            .GetDeliveryWeightBySupplier(_selectedPhotos);

                        _packingCostApart = _deliveryType.GetPackingPrice(deliveryWeightBySupplier);
                        return _packingCostApart;
                    }

                    // With the same payer but any other packing side, packing is charged only for
                    // items whose product's supplier has PackingPaymentSide set to Supplier. If no
                    // item matches, the charge stays at 0.
                    if (_deliveryType.PaymentSide != DeliveryTypeViewModelPaymentSide.Client)
                    {
                        var needApply = _selectedPhotos.Where(w => w.Product.Supplier.PackingPaymentSide
                            == SupplierViewModelPackingPaymentSide.Supplier);

                        if (needApply.Any())
                        {
                            var deliveryWeightBySupplier = PhotoRowCollectionHelper
                                .GetDeliveryWeightBySupplier(needApply);

                            _packingCostApart = _deliveryType.GetPackingPrice(deliveryWeightBySupplier);
                        }
                    }
                }

                return _packingCostApart;
            }
        }
        /// <summary>
        /// -1 marks the charge as not yet computed; any value above -1 is returned as cached.
        /// </summary>
        private double _packingCostApart = -1;

        public DeliveryAddressViewModel(
            IMvxNavigationService navigationService,
            ILocalizeService localizeService,
            IUserDialogs userDialogs,
            IServerDataHolder serverDataHolder,
            ITemporaryUsersSwaggerClient usersSwaggerClient,
            IAppSettings appSettings,
            INotificationManager notificationManager)
        {
            _navigationService = navigationService;
            _userDialogs = userDialogs;
            _serverDataHolder = serverDataHolder;
            _localizeService = localizeService;
            _usersSwaggerClient = usersSwaggerClient;
            _appSettings = appSettings;
            _notificationManager = notificationManager;

            // Created here so that Prepare can write the saved contact and address values into an
            // existing instance.
            DeliveryAddressItem = new DeliveryAddressModel();
        }

        public IMvxAsyncCommand NextCommand =>
            new MvxAsyncCommand(async () =>
            {
                // Runs before IsSubmitEnabled is read, so fields still null get a chance to be
                // filled first.
                await DeliveryAddressItem.TryInitNulledFieldsAsync();
                if (!DeliveryAddressItem.IsSubmitEnabled)
                {
                    var config = new AlertConfig();
                    // Only the first entry of ErrorsList is shown, translated as a localization
                    // key.
                    config.Message = _localizeService.Translate(DeliveryAddressItem.ErrorsList.First());
                    await _userDialogs.AlertAsync(config);
                    return;
                }

                if (!IsUserAgreementApproved)
                {
                    var config = new AlertConfig();
                    config.Message = _localizeService.Translate("DeliveryAddress_YouHaveToAgreeUserAgreement");
                    await _userDialogs.AlertAsync(config);
                    return;
                }

                IsBusy = true;

                // Settings are saved before the server call, so the entries come back through
                // Prepare on the next visit even if the server update fails.
                _appSettings.Email = DeliveryAddressItem.Email;
                _appSettings.Phone = DeliveryAddressItem.Phone;
                _appSettings.FirstName = DeliveryAddressItem.FirstName;
                _appSettings.LastName = DeliveryAddressItem.LastName;
                _appSettings.MiddleName = DeliveryAddressItem.MiddleName;
                // Value on the nullable channel throws if the channel is still empty at this
                // point.
                _appSettings.PreferedCommunicationChannel = DeliveryAddressItem.PreferedCommunicationChannel.Value;
                _appSettings.LastDeliveryCity = DeliveryAddressItem.City;
                _appSettings.LastDeliveryZipCode = DeliveryAddressItem.ZipCode;
                _appSettings.LastDeliveryAddressLine1 = DeliveryAddressItem.AddressLine1;
                _appSettings.LastDeliveryAddressLine2 = DeliveryAddressItem.AddressLine2;
                _appSettings.IsUserAgreementApproved = IsUserAgreementApproved;

                // Only the contact fields go to the server. The address lines stay in app settings
                // and in the navigation parameter.
                var model = new UpdateUserViewModel();
                model.Email = DeliveryAddressItem.Email;
                model.Phone = DeliveryAddressItem.Phone;
                model.FirstName = DeliveryAddressItem.FirstName;
                model.LastName = DeliveryAddressItem.LastName;
                model.MiddleName = DeliveryAddressItem.MiddleName;
                model.PreferedCommunicationChannel = DeliveryAddressItem.PreferedCommunicationChannel;

                // The server update is awaited before navigating. If it throws, the user is told
                // the server cannot be reached and stays on this screen.
                try
                {
                    await _serverDataHolder.CreateUpdateUserAsync(model);
                }
                catch (Exception)
                {
                    IsBusy = false;
                    await _userDialogs.AlertAsync(_localizeService.Translate("ServerNotAccessible_Message"));
                    return;
                }

                // Reached only after the server update has succeeded.
                _notificationManager.RequestAuthorization();


                IsBusy = false;
                // The costs are read again here: TotalDeliveryCost is recomputed, and
                // PackingCostApart comes from its cache. SuppliersCount is the number of entries
                // in the per-supplier weight grouping.
                await _navigationService.Navigate<FilesUploadViewModel, ViewModelNavigation.PaymentSelectorParam>(new ViewModelNavigation.PaymentSelectorParam
                {
                    SelectedPhotos = _selectedPhotos,
                    DeliveryType = _deliveryType,
                    DeliveryAddress = DeliveryAddressItem,
                    TotalPrintCost = TotalPrintCost,
                    TotalDeliveryCost = TotalDeliveryCost,
                    SuppliersCount = PhotoRowCollectionHelper.GetDeliveryWeightBySupplier(_selectedPhotos).Count
                });

            });

        public ICommand OpenWebsiteUserAgreementPage => new MvxAsyncCommand(async () =>
        {
            // Joins the site root, the current locale path and the agreement page with slashes.
            string url = _appSettings.WebUrl + "/" + _localizeService.GetLocalePathString() + "/useragreement";
            string title = _localizeService.Translate("DeliveryAddress_UserAgreementBrowserTitle");
            await _navigationService.Navigate<WebBrowserViewModel, ViewModelNavigation.WebBrowserViewModelParams>(new ViewModelNavigation.WebBrowserViewModelParams
            {
                Url = url,
                Title = title
            });

            // Tracked once the awaited Navigate call has completed.
            Analytics.TrackEvent("DeliveryAddressView: UserAgreement was opened");
        });

        public override async void PostStart()
        {
            base.PostStart();

            // PingServer is called without awaiting a result. If the separate packing charge is
            // positive, an alert then shows it formatted with the current region's currency
            // symbol. Unless a binding has already read PackingCostApart, this read fixes its
            // cached value.
            _serverDataHolder.PingServer();

            if (PackingCostApart > 0)
            {
                await _userDialogs.AlertAsync(string.Format(_localizeService.Translate("DeliveryAddress_PackingCostWasAdded"),
                    PackingCostApart.FormatCurrency(_localizeService.CurrentRegionInfo.ISOCurrencySymbol)));
            }
        }

        public override void Prepare(Tuple<List<OrderItemModel>, DeliveryTypeViewModel> parameter)
        {
            // The items and the delivery type must be stored before TotalPrintCost is set, because
            // its setter announces cost properties whose getters read both.
            _selectedPhotos = parameter.Item1;
            _deliveryType = parameter.Item2;

            TotalPrintCost = _selectedPhotos.GetTotalPrintCost();

            // Refills the form from the values NextCommand saved the last time it ran.
            DeliveryAddressItem.Email = _appSettings.Email;
            DeliveryAddressItem.Phone = _appSettings.Phone;
            DeliveryAddressItem.FirstName = _appSettings.FirstName;
            DeliveryAddressItem.LastName = _appSettings.LastName;
            DeliveryAddressItem.MiddleName = _appSettings.MiddleName;
            DeliveryAddressItem.PreferedCommunicationChannel = _appSettings.PreferedCommunicationChannel;
            DeliveryAddressItem.City = _appSettings.LastDeliveryCity;
            DeliveryAddressItem.ZipCode = _appSettings.LastDeliveryZipCode;
            DeliveryAddressItem.AddressLine1 = _appSettings.LastDeliveryAddressLine1;
            DeliveryAddressItem.AddressLine2 = _appSettings.LastDeliveryAddressLine2;
            IsUserAgreementApproved = _appSettings.IsUserAgreementApproved;
        }

        public bool OnBackButtonPressed()
        {
            // Closes without a result; returning true reports the back press as handled.
            Close();
            return true;
        }
    }
}
