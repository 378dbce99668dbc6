/*
 * Takes payment by a manual card transfer on a separate screen, then maps that screen's outcome to
 * a server order status. MakePaymentAsync stores a seven-day PaymentState and navigates to
 * ManualBankCardTransferViewModel. Depending on the status returned, it records the payment
 * reference and moves the order to PaymentValidation, marks it WaitingForPayment or PaymentError,
 * or cancels it. If a status update reports false, the result becomes Error. ApprovePaymentAsync
 * runs the same flow again.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Core.Navigation;
using MvvmCross.Platform.Platform;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using Renrador.Mobile.Core.ViewModels.Modules.Payments;
using Renrador.Mobile.Core.ViewModels.Navigation;

namespace Renrador.Mobile.Core.PaymentModules
{
    public class ManualBankCardTransferImplParams
    {
        public string CardNumber { get; set; }
        public string CardHolder { get; set; }
    }

    public class ManualBankCardTransferPaymentModule : BasePaymentModule
    {
        private readonly ILocalizeService _localizeService;
        private readonly IUserDialogs _userDialogs;
        private readonly IMvxTrace _mvxTrace;
        private readonly IOrdersSwaggerClient _orderSwaggerClient;
        private readonly IAppSettings _appSettings;
        private readonly IMvxNavigationService _mvxNavigationService;

        public ManualBankCardTransferPaymentModule(
            ILocalizeService localizeService,
            IUserDialogs userDialogs,
            IMvxTrace mvxTrace,
            IOrdersSwaggerClient orderSwaggerClient,
            IAppSettings appSettings,
            IMvxNavigationService mvxNavigationService, IOrderManager orderManager) : base(
            localizeService,
            userDialogs,
            mvxTrace,
            orderSwaggerClient,
            appSettings,
            orderManager)
        {
            _localizeService = localizeService;
            _userDialogs = userDialogs;
            _mvxTrace = mvxTrace;
            _orderSwaggerClient = orderSwaggerClient;
            _appSettings = appSettings;
            _mvxNavigationService = mvxNavigationService;
        }

        public override async Task<PaymentResult> MakePaymentAsync(OrderResultViewModel orderResult)
        {
            // Starts false, so any outcome without a successful status update returns Error at the
            // end. This includes a status none of the branches handle.
            bool isStatusUpdated = false;

            try
            {
                var param = new ViewModelNavigation.ManualBankCardTransferParams()
                {
                    PaymentTypeId = PaymentType.Id,
                    OrderId = orderResult.OrderId,
                    TotalCost = orderResult.TotalCost
                };

                // Stored before navigation and cleared only when the Success branch's status
                // update succeeds.
                _appSettings.PaymentState = new PaymentState()
                {
                    OrderResult = orderResult,
                    PaymentTypeId = PaymentType.Id,
                    DeliveryTypeId = DeliveryType.Id,
                    Expired = DateTime.Now.AddDays(7)
                };

                // The screen receives and returns the same parameter type. The returned Status,
                // OrderId and PaymentReference drive everything below.
                var result = await _mvxNavigationService.Navigate<ManualBankCardTransferViewModel, 
                    ViewModelNavigation.ManualBankCardTransferParams, 
                    ViewModelNavigation.ManualBankCardTransferParams>(param);

                // A null result makes no server call and keeps the stored state.
                if (result == null)
                {
                    return new PaymentResult
                    {
                        Status = PaymentStatus.Cancelled
                    };
                }
                else if (result.Status == PaymentStatus.Success)
                {
                    // The loading indicator covers both server calls. The catch block also hides
                    // it, so an exception here does not leave it showing.
                    _userDialogs.ShowLoading(string.Empty);
                    // UpdatePaymentRef catches its own failures, so the status update below is
                    // attempted even if the reference could not be saved.
                    await UpdatePaymentRef(result.OrderId, result.PaymentReference);
                    isStatusUpdated = await UpdateOrderStatusAsync(orderResult.OrderId, UpdateOrderStatusViewModelOrderStatus.PaymentValidation);
                    _userDialogs.HideLoading();

                    // If the update returns false, the state stays set, no alert is shown, and the
                    // method returns Error below.
                    if (isStatusUpdated)
                    {
                        _appSettings.PaymentState = null;

                        await _userDialogs.AlertAsync(_localizeService.Translate("ManualBankCardTransfer_PaymentValidationMessage"));
                    }
                }
                else if (result.Status == PaymentStatus.Deferred)
                {
                    // A deferred transfer keeps the stored state and marks the order as waiting
                    // for payment.
                    isStatusUpdated = await UpdateOrderStatusAsync(orderResult.OrderId, UpdateOrderStatusViewModelOrderStatus.WaitingForPayment);
                }
                else if (result.Status == PaymentStatus.Cancelled)
                {
                    // Returns straight away without checking isStatusUpdated, so a cancelled
                    // transfer always reports Cancelled.
                    await CancelOrderAsync(orderResult);

                    return new PaymentResult
                    {
                        Status = PaymentStatus.Cancelled
                    };
                }
                else if (result.Status == PaymentStatus.Error)
                {
                    // If this update succeeds, the method returns result.Status, which is Error in
                    // any case.
                    isStatusUpdated = await UpdateOrderStatusAsync(orderResult.OrderId, UpdateOrderStatusViewModelOrderStatus.PaymentError);
                }

                // For example, Deferred with a true update returns Deferred, while Success with a
                // false update returns Error.
                if (isStatusUpdated)
                    return new PaymentResult
                    {
                        Status = result.Status
                    };
                else
                    return new PaymentResult
                    {
                        Status = PaymentStatus.Error
                    };
            }
            catch (Exception ex)
            {
                _mvxTrace.Trace(MvxTraceLevel.Error, "ManualBankCardTransferPaymentModule", ex.Message, ex);

                try
                {
                    isStatusUpdated = await UpdateOrderStatusAsync(orderResult.OrderId, UpdateOrderStatusViewModelOrderStatus.PaymentError);
                }
                catch (Exception innerEx)
                {
                    _mvxTrace.Trace(MvxTraceLevel.Error, "ManualBankCardTransferPaymentModule", innerEx.Message, innerEx);
                }

                _userDialogs.HideLoading();

                return new PaymentResult
                {
                    Status = PaymentStatus.Error
                };
            }
        }

        /// <summary>
        /// Because it reruns the whole flow, approving rewrites PaymentState with a new seven-day
        /// expiry and opens the transfer screen again.
        /// </summary>
        public override Task<PaymentResult> ApprovePaymentAsync(OrderResultViewModel orderResult)
        {
            return MakePaymentAsync(orderResult);
        }

        /// <summary>
        /// Sends the reference through the retry helper. A failure that survives the retries is
        /// traced at Diagnostic level with its stack and is not rethrown.
        /// </summary>
        public async Task UpdatePaymentRef(int orderId, string paymentRef)
        {
            try
            {
                await TaskRetryExtensions
                    .OperationWithBasicRetryAsync(new Func<Task>(() =>
                        _orderSwaggerClient.UpdatePaymentReferencePutAsync(new UpdatePaymentReferenceViewModel()
                        {
                            UserId = _appSettings.UserId,
                            OrderId = orderId,
                            PaymentReference = paymentRef
                        })));
            }
            catch (Exception e)
            {
                _mvxTrace.Trace(MvxTraceLevel.Diagnostic, nameof(UpdatePaymentRef), e.ToStringWithStack());
            }
        }
    }
}
