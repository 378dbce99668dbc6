/*
 * Shows the bank card details a customer must send money to for an order, then reports how the
 * payment ended. The caller passes a ManualBankCardTransferParams object through Prepare, or Init
 * builds one from string ids. PostStart then finds the payment type on the server, reads the card
 * number and holder from its JSON settings, and fills the bindable fields. Each outcome writes a
 * status, and on success a reference, into that same params object and hands it back through
 * Close. Hardware back is the exception and returns null. The copy commands put each shown value
 * on the clipboard.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.Platform;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.PaymentModules;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using Renrador.Mobile.Core.ViewModels.Interfaces;
using Renrador.Mobile.Core.ViewModels.Navigation;

namespace Renrador.Mobile.Core.ViewModels.Modules.Payments
{
    public class ManualBankCardTransferViewModel :
        BaseViewModel<ViewModelNavigation.ManualBankCardTransferParams, ViewModelNavigation.ManualBankCardTransferParams>, IBackButtonViewModel
    {
        private readonly ILocalizeService _localizeService;
        private readonly IMvxNavigationService _navigationService;
        private readonly IServerDataHolder _serverDataHolder;
        private readonly IAppManager _appManager;
        private readonly IUserDialogs _userDialogs;
        private readonly IMvxJsonConverter _mvxJsonConverter;
        private readonly IShare _share;

        private ViewModelNavigation.ManualBankCardTransferParams _parameter;

        private PaymentTypeViewModel _paymentType;
        public PaymentTypeViewModel PaymentType
        {
            get => _paymentType;
            set
            {
                if (Equals(_paymentType, value)) return;
                _paymentType = value;
                RaisePropertyChanged(nameof(PaymentType));
            }
        }

        private string _cardNumber;
        public string CardNumber
        {
            get => _cardNumber;
            set
            {
                if (string.Equals(_cardNumber, value)) return;
                _cardNumber = value;
                // The copy command is notified as well, so bindings re-read it whenever the value
                // it copies changes.
                RaisePropertyChanged(nameof(CardNumberCopyToClipboardCommand));
                RaisePropertyChanged(nameof(CardNumber));
            }
        }

        private string _cardHolder;
        public string CardHolder
        {
            get => _cardHolder;
            set
            {
                if (string.Equals(_cardHolder, value)) return;
                _cardHolder = value;
                RaisePropertyChanged(nameof(CardHolder));
            }
        }

        private string _paymentPurpose;
        public string PaymentPurpose
        {
            get => _paymentPurpose;
            set
            {
                if (string.Equals(_paymentPurpose, value)) return;
                _paymentPurpose = value;
                RaisePropertyChanged(nameof(PaymentPurposeCopyToClipboardCommand));
                RaisePropertyChanged(nameof(PaymentPurpose));
            }
        }

        private double _totalCost;
        public double TotalCost
        {
            get => _totalCost;
            set
            {
                // This is an exact double comparison, so any change, however small, raises both
                // notifications.
                if (_totalCost == value) return;
                _totalCost = value;
                RaisePropertyChanged(nameof(TotalCostCopyToClipboardCommand));
                RaisePropertyChanged(nameof(TotalCost));
            }
        }

        public ManualBankCardTransferViewModel(ILocalizeService localizeService, IMvxNavigationService navigationService, IServerDataHolder serverDataHolder, IAppManager appManager,
            IUserDialogs userDialogs, IMvxJsonConverter mvxJsonConverter, IShare share)
        {
            _localizeService = localizeService;
            _navigationService = navigationService;
            _serverDataHolder = serverDataHolder;
            _appManager = appManager;
            _userDialogs = userDialogs;
            _mvxJsonConverter = mvxJsonConverter;
            _share = share;
        }
        public override void Prepare(ViewModelNavigation.ManualBankCardTransferParams parameter)
        {
            _parameter = parameter;
        }

        /// <summary>
        /// Builds params from string ids. If either id is null, nothing is set. userId is only
        /// checked for null. Only OrderId is filled, and a non-numeric orderId makes int.Parse
        /// throw FormatException.
        /// </summary>
        public void Init(string orderId, string userId)
        {
            if (userId == null || orderId == null)
                return;
            Prepare(new ViewModelNavigation.ManualBankCardTransferParams()
            {
                OrderId = int.Parse(orderId),
            });
        }

        public override async void PostStart()
        {
            base.PostStart();

            // IsBusy is cleared only at the end of the success path below.
            IsBusy = true;

            var allPaymentTypes = await _serverDataHolder.GetPaymentTypesAsync();
            // SingleOrDefault gives null when no type has the requested id and throws if several
            // do. A null means the method is not offered, so the screen closes with Error status.
            PaymentType = allPaymentTypes.SingleOrDefault(w => w.Id == _parameter.PaymentTypeId);
            if (PaymentType == null)
            {
                await _userDialogs.AlertAsync(_localizeService.Translate("PaymentMethod_NotAllowed"));
                _parameter.Status = PaymentStatus.Error;
                await Close(_parameter);
                return;
            }

            // A matching type with no implementation settings cannot supply card details. This
            // case is reported as the server being unreachable and also closes with Error.
            if (string.IsNullOrEmpty(PaymentType.ImplementationTypeParams))
            {
                await _userDialogs.AlertAsync(_localizeService.Translate("ServerNotAccessible_Message"));
                _parameter.Status = PaymentStatus.Error;
                await Close(_parameter);
                return;
            }

            // The card number and holder come from the payment type's JSON. The amount comes from
            // the caller's params, not from the server.
            var implParams = _mvxJsonConverter.DeserializeObject<ManualBankCardTransferImplParams>(PaymentType.ImplementationTypeParams);
            CardNumber = implParams.CardNumber;
            CardHolder = implParams.CardHolder;
            TotalCost = _parameter.TotalCost;
            // The reference the customer must put in the transfer, built from the order id. For
            // example, order 512 gives "renrador-512".
            PaymentPurpose = $"renrador-{_parameter.OrderId}";
            IsBusy = false;
        }

        public ICommand OkCommand => new MvxAsyncCommand(async () =>
        {
            // Opens the reference screen with the same params object and waits until it closes.
            ViewModelNavigation.ManualBankCardTransferPaymentRefResult result =
                await _navigationService.Navigate<ManualBankCardTransferPaymentRefViewModel,
                                                 ViewModelNavigation.ManualBankCardTransferParams,
                                                 ViewModelNavigation.ManualBankCardTransferPaymentRefResult>(_parameter);

            // A null result means the user backed out of the reference screen. Raising OkCommand
            // makes the view fetch a fresh command, and this screen stays open.
            if (result == null)
            {
                RaisePropertyChanged(() => OkCommand);
                return;
            }

            // Success is set only together with a reference. The changed params object then goes
            // back to whoever opened this screen.
            _parameter.PaymentReference = result.PaymentReference;
            _parameter.Status = PaymentStatus.Success;
            await Close(_parameter);
        });

        public ICommand HoldOverAndBackCommand => new MvxCommand(() =>
        {
            // Deferred closes the screen with the order kept, after a toast message. MvxCommand
            // takes a synchronous action, so Close is not awaited.
            _parameter.Status = PaymentStatus.Deferred;
            _userDialogs.Toast(_localizeService.Translate("ManualBankCardTransfer_HoldOverMessage"));
            Close(_parameter);
        });

        public ICommand CancelOrderCommand => new MvxCommand(() =>
        {
            // Cancel returns the params with Cancelled status. Back, by contrast, returns null.
            _parameter.Status = PaymentStatus.Cancelled;
            Close(_parameter);
        });

        /// <summary>
        /// Hardware back returns null rather than the params, so no status reaches the caller.
        /// Returning true reports the press as handled.
        /// </summary>
        public bool OnBackButtonPressed()
        {
            Close(null);
            return true;
        }

        public ICommand CardNumberCopyToClipboardCommand =>
            new MvxCommand(() =>
            {
                // Only spaces are stripped, so "1234 5678" copies as "12345678".
                _share.SetClipboardText(CardNumber.Replace(@" ", ""));
                _userDialogs.Toast(_localizeService.Translate("Copied"));
            });

        public ICommand PaymentPurposeCopyToClipboardCommand =>
            new MvxCommand(() =>
            {
                _share.SetClipboardText(PaymentPurpose);
                _userDialogs.Toast(_localizeService.Translate("Copied"));
            });

        public ICommand TotalCostCopyToClipboardCommand =>
            new MvxCommand(() =>
            {
                // The "0.##" format keeps at most two decimals and drops trailing zeros. For
                // example, 1500 copies as "1500" and 99.999 rounds to "100". The decimal separator
                // follows the current culture.
                _share.SetClipboardText(TotalCost.ToString("0.##"));
                _userDialogs.Toast(_localizeService.Translate("Copied"));
            });

        /// <summary>
        /// Follows the same steps as OkCommand: open the reference screen, stay open on a null
        /// result, otherwise store the reference, mark Success and close.
        /// </summary>
        private async Task OpenPaymentReference()
        {
            var result =
                await _navigationService
                    .Navigate<ManualBankCardTransferPaymentRefViewModel,
                        ViewModelNavigation.ManualBankCardTransferParams,
                        ViewModelNavigation.ManualBankCardTransferPaymentRefResult>(_parameter);

            if (result == null)
            {
                RaisePropertyChanged(() => OkCommand);
                return;
            }

            _parameter.PaymentReference = result.PaymentReference;
            _parameter.Status = PaymentStatus.Success;
            await Close(_parameter);
        }
    }
}
