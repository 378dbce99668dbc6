/*
 * Builds a payment reference for a manual card transfer from the payer's name and the payment
 * time, then returns it to the caller as one string. Prepare fills in the name from stored
 * settings. OkCommand validates the shared Data object and closes with the finished reference.
 * Both back paths close with no result, and the calling transfer screen treats that null as the
 * user backing out.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Core.ViewModels;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.ViewModels.Interfaces;
using Renrador.Mobile.Core.ViewModels.Navigation;
using Serilog;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.ViewModels.Modules.Payments
{
    public class ManualBankCardTransferPaymentRefViewModel :
        BaseViewModel<ViewModelNavigation.ManualBankCardTransferParams, ViewModelNavigation.ManualBankCardTransferPaymentRefResult>, IBackButtonViewModel
    {
        private ViewModelNavigation.ManualBankCardTransferParams _parameter;

        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        private readonly ILocalizeService _localizeService;

        private ManualBankCardTransferPaymentRefData _data;
        public ManualBankCardTransferPaymentRefData Data
        {
            get => _data;
            set
            {
                if (Equals(_data, value)) return;
                _data = value;
                RaisePropertyChanged(nameof(Data));
            }
        }

        public ManualBankCardTransferPaymentRefViewModel(IAppSettings appSettings,
            IUserDialogs userDialogs, ILocalizeService localizeService)
        {
            _appSettings = appSettings;
            _userDialogs = userDialogs;
            _localizeService = localizeService;
            Data = new ManualBankCardTransferPaymentRefData();
        }

        public override void Prepare(ViewModelNavigation.ManualBankCardTransferParams parameter)
        {
            _parameter = parameter;
            // Name order is last, first, middle, joined by single spaces. A null or empty part
            // still keeps its space, so a missing middle name leaves a trailing space.
            Data.PayerName = _appSettings.LastName + " " + _appSettings.FirstName + " " + _appSettings.MiddleName;
        }

        public ICommand OkCommand => new MvxAsyncCommand(async () =>
        {
            // TryInitNulledFields runs first so that IsSubmitEnabled and ErrorsList see the
            // filled-in fields. Only the first error key is translated and shown, and the screen
            // stays open.
            Data.TryInitNulledFields();
            if (!Data.IsSubmitEnabled)
            {
                await _userDialogs.AlertAsync(new AlertConfig() {Message = _localizeService.Translate(Data.ErrorsList.First())});
                return;
            }

            // The time and the device's current UTC offset are appended to the name. For example,
            // name "A B C", a PaymentTime that renders as 14:30 and a +3 h offset give "A B C
            // [14:30 (03:00:00)]".
            var fullPaymentRef = Data.PayerName + $" [{Data.PaymentTime} ({DateTimeOffset.Now.Offset})]";

            await Close(new ViewModelNavigation.ManualBankCardTransferPaymentRefResult() {PaymentReference = fullPaymentRef});
        });

        public ICommand BackCommand => new MvxAsyncCommand(async () => { await Close(null); });
        /// <summary>
        /// Hardware back closes without a result, just like BackCommand, and returns true to report
        /// the press as handled. The close here is not awaited.
        /// </summary>
        public bool OnBackButtonPressed()
        {
            Close(null);
            return true;
        }
    }
}
