/*
 * Shows an order's total, delivery and packing costs, formatted with the current region's ISO
 * currency code, together with the user's saved preferred communication channel. Prepare does all
 * the work from the OrderResultViewModel it receives. The screen changes nothing and closes by
 * returning that same object, through either OkCommand or hardware back.
 */
using System;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.PaymentModules;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using Renrador.Mobile.Core.ViewModels.Interfaces;

namespace Renrador.Mobile.Core.ViewModels.Modules.Payments
{
    public class OperatorPaymentViewModel :
        BaseViewModel<OrderResultViewModel, OrderResultViewModel>, IBackButtonViewModel
    {
        private readonly ILocalizeService _localizeService;
        private readonly IAppSettings _appSettings;

        private OrderResultViewModel _parameter;

        /// <summary>
        /// The costs are held as ready-formatted strings, so the view binds them directly. They are
        /// set only in Prepare.
        /// </summary>
        private string _totalCost;
        public string TotalCost
        {
            get => _totalCost;
            set
            {
                if (string.Equals(_totalCost, value)) return;
                _totalCost = value;
                RaisePropertyChanged(nameof(TotalCost));
            }
        }

        private string _shippingCost;
        public string ShippingCost
        {
            get => _shippingCost;
            set
            {
                if (string.Equals(_shippingCost, value)) return;
                _shippingCost = value;
                RaisePropertyChanged(nameof(ShippingCost));
            }
        }
        
        private string _packingCost;
        public string PackingCost
        {
            get => _packingCost;
            set
            {
                if (string.Equals(_packingCost, value)) return;
                _packingCost = value;
                RaisePropertyChanged(nameof(PackingCost));
            }
        }
        
        private UpdateUserViewModelPreferedCommunicationChannel _preferedCommunicationChannel;
        public UpdateUserViewModelPreferedCommunicationChannel PreferedCommunicationChannel
        {
            get => _preferedCommunicationChannel;
            set
            {
                if (_preferedCommunicationChannel == value) return;
                _preferedCommunicationChannel = value;
                RaisePropertyChanged(nameof(PreferedCommunicationChannel));
            }
        }

        public OperatorPaymentViewModel(ILocalizeService localizeService, IAppSettings appSettings)
        {
            _localizeService = localizeService;
            _appSettings = appSettings;
        }

        public override void Prepare(OrderResultViewModel parameter)
        {
            _parameter = parameter;

            // All three amounts use the ISO code of the region the localize service reports when
            // Prepare runs, a code such as "USD" rather than a symbol. A later region change is
            // not reflected in these strings.
            TotalCost = _parameter.TotalCost
                .FormatCurrency(_localizeService.CurrentRegionInfo.ISOCurrencySymbol);

            ShippingCost = _parameter.DeliveryCost
                .FormatCurrency(_localizeService.CurrentRegionInfo.ISOCurrencySymbol);

            PackingCost = _parameter.PackingCost
                .FormatCurrency(_localizeService.CurrentRegionInfo.ISOCurrencySymbol);

            // With no saved channel, the property keeps its default enum value. The setter skips
            // the notification when the value has not changed.
            if (_appSettings.PreferedCommunicationChannel.HasValue)
            {
                PreferedCommunicationChannel = _appSettings.PreferedCommunicationChannel.Value;
            }
        }

        /// <summary>
        /// Closes with the object received in Prepare, returned unchanged.
        /// </summary>
        public ICommand OkCommand =>
            new MvxAsyncCommand(async () =>
            {
                await Close(_parameter);
            });

        /// <summary>
        /// Back is routed through OkCommand, so it also returns the order instead of null, unlike
        /// the transfer screens. Returning true reports the press as handled.
        /// </summary>
        public bool OnBackButtonPressed()
        {
            OkCommand.Execute(null);
            return true;
        }
    }
}
