/*
 * Lists the delivery types a set of order items can ship with, filtered to the types that every
 * supplier which names any supports. Prepare stores the items, works out that common set of type
 * ids and the weights per supplier, then fetches the delivery country. PostStart loads every
 * delivery type and turns the allowed ones into sorted rows. Each row carries the weights, the
 * longest supplier production time and the total print cost. Tapping a row opens the address
 * screen with the items and the chosen type, and the description command shows the text of each
 * type in one alert.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Swagger;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.ViewModels.Interfaces;
using Renrador.Mobile.Core.ViewModels.Navigation;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.ViewModels
{
    public class DeliveryMethodSelectorViewModel : BaseViewModel<List<OrderItemModel>>, IBackButtonViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IUserDialogs _userDialogs;
        private readonly IServerDataHolder _serverDataHolder;
        private readonly ILocalizeService _localizeService;
        private List<OrderItemModel> _selectedPhotos;
        private IEnumerable<int> _supportedDeliveryTypes;
        private readonly IAppSettings _appSettings;
        private CommonNavigation _commonNavigation;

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

        private List<DeliveryTypeViewModel> _deliveryTypes;
        private List<DeliveryTypeOrderModel> _deliveryTypesOrder;
        /// <summary>
        /// The setter also raises a change for DeliveryDescriptionCommand, so the view reads that
        /// property again once rows load. Its getter builds a new command each time.
        /// </summary>
        public List<DeliveryTypeOrderModel> DeliveryTypes
        {
            get => _deliveryTypesOrder;
            set
            {
                if (Equals(_deliveryTypesOrder, value))
                {
                    return;
                }

                _deliveryTypesOrder = value;
                RaisePropertyChanged(() => DeliveryDescriptionCommand);
	            RaisePropertyChanged(() => DeliveryTypes);
            }
        }

        /// <summary>
        /// Starts as an empty list. Until Prepare fills it, PostStart's Any check fails and no rows
        /// are built.
        /// </summary>
        private List<DeliveryWeightBySupplier> _weights = new List<DeliveryWeightBySupplier>();
        private string _country;

        public string Country
        {
            get => _country;
            set
            {
                if (String.Equals(_country, value, StringComparison.Ordinal))
                {
                    return;
                }

                _country = value;
                RaisePropertyChanged(() => Country);
            }
        }

        public DeliveryMethodSelectorViewModel(IMvxNavigationService navigationService,
            ILocalizeService localizeService,
            IUserDialogs userDialogs,
            IServerDataHolder serverDataHolder,
            IAppSettings appSettings,
            CommonNavigation commonNavigation)
        {
            _navigationService = navigationService;
            _userDialogs = userDialogs;
            _serverDataHolder = serverDataHolder;
            _localizeService = localizeService;
            _appSettings = appSettings;
            this.CommonNavigation = commonNavigation;
        }

        /// <summary>
        /// async void means navigation does not wait for this method. The supplier data are set
        /// before the server call, so PostStart has them; the country is set whenever the call
        /// finishes.
        /// </summary>
        public override async void Prepare(List<OrderItemModel> parameter)
        {
            _selectedPhotos = parameter;

            // Items whose supplier lists no ids are dropped here, so they place no limit on the
            // intersection. For example, suppliers with [1,2] and [] leave [1,2]. If every list is
            // empty, no groups remain and all types are allowed.
            var supportedTypes = _selectedPhotos
                .Where(w => w.Product.Supplier.SupportedDeliveryTypeIds.Any())
                .Select(s => s.Product.Supplier.SupportedDeliveryTypeIds);

            // The query is lazy, so GetSupportedDeliveryTypes enumerates it again, over
            // _selectedPhotos, each time it walks the groups.
            _supportedDeliveryTypes = GetSupportedDeliveryTypes(supportedTypes);

            _weights = PhotoRowCollectionHelper.GetDeliveryWeightBySupplier(_selectedPhotos);

            var deliveryCountry = await _serverDataHolder.GetDeliveryCountryAsync();
            Country = deliveryCountry.NameInNativeLanguage;
        }

        public override async void PostStart()
        {
            base.PostStart();

            // The busy flag covers the delivery type fetch and the row building below.
            IsBusy = true;

            _deliveryTypes = await _serverDataHolder.GetDeliveryTypesAsync();

            // Max throws on an empty selection, so this screen needs at least one item.
            int longestSupplierETA = _selectedPhotos.Max(m => m.Product.Supplier.ProductionTimeHours);

            // If the fetch returns null or there are no weights, DeliveryTypes stays null. The
            // list then stays empty and the description command does nothing.
            if (_deliveryTypes != null && _weights.Any())
            {
                var orderCost = PhotoRowCollectionHelper.GetTotalPrintCost(_selectedPhotos);

                // A null filter means no supplier gave ids, so every type passes. Rows sort by
                // Sorting ascending, and each row shares the same weights, cost and ETA. For
                // example, production times of 24 and 48 hours give every row a SupplierETA of 48.
                DeliveryTypes = _deliveryTypes
                    .Where(w => _supportedDeliveryTypes == null || _supportedDeliveryTypes.Contains(w.Id))
                    .OrderBy(o => o.Sorting)
                    .Select(s => new DeliveryTypeOrderModel{ DeliveryTypeViewModel = s, Weights = _weights, SupplierETA = longestSupplierETA, OrderCost = orderCost })
                    .ToList();
            }

            IsBusy = false;
        }

        public IMvxAsyncCommand<ItemTappedEventArgs> SelectedItemExecuteCommand
        {
            get
            {
                // A new command is built on each get. It casts the tapped item to
                // DeliveryTypeOrderModel, which is the type of every row that PostStart puts in
                // DeliveryTypes.
                return new MvxAsyncCommand<ItemTappedEventArgs>(async args =>
                {
                    var deliveryTypeModel = ((DeliveryTypeOrderModel) args.Item);

                    // Passes the full item list from Prepare, not only the items of one supplier,
                    // together with the chosen type's view model.
                    var bundle = new Tuple<List<OrderItemModel>, DeliveryTypeViewModel>(_selectedPhotos, deliveryTypeModel.DeliveryTypeViewModel);
                    await _navigationService.Navigate<DeliveryAddressViewModel, Tuple<List<OrderItemModel>,
                        DeliveryTypeViewModel>>(bundle);
                });
            }
        }


        public ICommand DeliveryDescriptionCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Nothing to describe until the delivery types have loaded.
                    if (DeliveryTypes == null)
                    {
                        return;
                    }

                    // Builds the track number text, then a blank line, then "Name" and
                    // "Description" on two lines for each type that has a description, with a
                    // blank line between types. If no type has a description, the message ends
                    // with the two line breaks.
                    string message = _localizeService.Translate($"DeliveryMethod_TrackNumberDescription") +
                                     Environment.NewLine + Environment.NewLine;
                    message += string.Join(Environment.NewLine + Environment.NewLine,
                        DeliveryTypes.Where(w => !string.IsNullOrEmpty(w.DeliveryTypeViewModel.Description))
                            .Select(s => s.DeliveryTypeViewModel.Name + Environment.NewLine + s.DeliveryTypeViewModel.Description));
                    _userDialogs.Alert(message);
                });
            }
        }

        public bool OnBackButtonPressed()
        {
            // Returning true reports the back press as handled, so only Close runs.
            Close();
            return true;
        }

        /// <summary>
        /// Returns the ids that every group contains, which is the intersection of the groups. For
        /// [1,2,3] and [2,3,4] this yields 2 and 3. An id found in several groups is added once per
        /// group, so Distinct removes the repeats. With no groups the result is null, and
        /// PostStart then shows every delivery type; groups with no id in common give an empty
        /// result, and no type is shown.
        /// </summary>
        private IEnumerable<int> GetSupportedDeliveryTypes(IEnumerable<List<int>> groups)
        {
            var commonSupportedTypes = new List<int>();

            foreach (var group in groups)
            {
                foreach (var id in group)
                {
                    // Keeps an id only if every group contains it. The group it came from always
                    // passes, so the check in effect tests the other groups.
                    if (groups.All(a => a.Contains(id)))
                    {
                        commonSupportedTypes.Add(id);
                    }
                }
            }

            // When no groups exist, the method returns null rather than the empty list, and
            // PostStart reads null as no restriction.
            return groups.Any() ? commonSupportedTypes.Distinct() : null;
        }
    }
}
