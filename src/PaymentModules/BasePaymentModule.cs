/*
 * Abstract base for payment modules: subclasses supply MakePaymentAsync, and the base supplies the
 * shared surcharge formula, cost-threshold checks, order-status updates and user-confirmed
 * cancellation. PaymentType and DeliveryType are settable properties that CalculateAdditionalRate
 * and CheckAvailability read directly, so both must be assigned before either is called. Status
 * changes go through UpdateOrderStatusAsync, which wraps the server call in a retry helper and
 * turns an operator cancellation into an alert and a false result. CancelOrderAsync detaches the
 * order's local items and saves that state before it tells the server, then resets the stored
 * payment state and last order id.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Platform.Platform;
using Newtonsoft.Json;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using Renrador.Mobile.Core.Swagger.Base;
using Xamarin.Essentials;

namespace Renrador.Mobile.Core.PaymentModules
{
    public abstract class BasePaymentModule : IPaymentModule
    {
        /// <summary>
        /// The injected services are private, so a derived module that needs them keeps its own
        /// references, as CODPaymentModule does.
        /// </summary>
        private readonly ILocalizeService _localizeService;
        private readonly IUserDialogs _userDialogs;
        private readonly IMvxTrace _mvxTrace;
        private readonly IOrdersSwaggerClient _orderSwaggerClient;
        private readonly IAppSettings _appSettings;
        private readonly IOrderManager _orderManager;

        /// <summary>
        /// Each module runs its own payment flow and reports the outcome as a PaymentResult status.
        /// </summary>
        public abstract Task<PaymentResult> MakePaymentAsync(OrderResultViewModel orderResult);

        public virtual bool IsEnabled => true;

        public Swagger.PaymentTypeViewModel PaymentType { get; set; }

        public DeliveryTypeViewModel DeliveryType { get; set; }

        public BasePaymentModule(
          ILocalizeService localizeService,
            IUserDialogs userDialogs,
            IMvxTrace mvxTrace,
            IOrdersSwaggerClient orderSwaggerClient,
            IAppSettings appSettings,
            IOrderManager orderManager)
        {
            _localizeService = localizeService;
            _userDialogs = userDialogs;
            _mvxTrace = mvxTrace;
            _orderSwaggerClient = orderSwaggerClient;
            _appSettings = appSettings;
            _orderManager = orderManager;
        }

        /// <summary>
        /// Returns the payment-type surcharge: a percentage of the gross cost, raised to
        /// BaseExtraFee when that is larger. Example: print 200, delivery 20 paid by the client,
        /// 1.5% and base 5 give gross 220, fee 3.3, result 5. With neither value set the result is
        /// 0; with only the base set it is the base.
        /// </summary>
        public virtual double CalculateAdditionalRate(PaymentTypeOrderModel paymentTypeOrderModel)
        {
            double additionalRate = 0;

            double rateGrossCost = paymentTypeOrderModel.TotalPrintCost;

            // Delivery cost counts toward the gross only when the client pays for delivery.
            if (DeliveryType.PaymentSide == DeliveryTypeViewModelPaymentSide.Client)
            {
                rateGrossCost += paymentTypeOrderModel.TotalDeliveryCost;
            }

            if (PaymentType.ExtraFeePercentage.HasValue)
            {
                additionalRate = rateGrossCost * PaymentType.ExtraFeePercentage.Value / 100.0;
            }

            if (PaymentType.BaseExtraFee.HasValue)
            {
                additionalRate = Math.Max(additionalRate, PaymentType.BaseExtraFee.Value);
            }

            return additionalRate;
        }

        /// <summary>
        /// Both bounds are strict, so a cost exactly equal to a threshold passes. The minimum is
        /// checked first, and at most one alert is shown per call.
        /// </summary>
        public bool CheckAvailability(double totalPrintCost)
        {
            if (PaymentType.MinCostThreshold != null && totalPrintCost < PaymentType.MinCostThreshold)
            {
                _userDialogs.Alert(
                    string.Format(_localizeService.Translate("PaymentMethod_MinCostThreshold"),
                    PaymentType.MinCostThreshold.Value.FormatCurrency(_localizeService.CurrentRegionInfo.ISOCurrencySymbol)));

                return false;
            }

            if (PaymentType.MaxCostThreshold != null && totalPrintCost > PaymentType.MaxCostThreshold)
            {
                _userDialogs.Alert(string.Format(_localizeService.Translate("PaymentMethod_MaxCostThreshold"),
                    PaymentType.MaxCostThreshold.Value.FormatCurrency(_localizeService.CurrentRegionInfo.ISOCurrencySymbol)));

                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends the new status together with the current user id. Only a result that is not ok and
        /// has the OrderCancelled error type gives false; any other error type still gives true.
        /// The method catches nothing, so anything that escapes the retry helper reaches the
        /// caller.
        /// </summary>
        protected async Task<bool> UpdateOrderStatusAsync(int orderId, UpdateOrderStatusViewModelOrderStatus status)
        {
            _mvxTrace.Trace(MvxTraceLevel.Diagnostic, nameof(BasePaymentModule), $"UpdateOrderStatusAsync {orderId} {status}");

            var result = await TaskRetryExtensions
                    .ToFunc(() =>
                    {
                        return _orderSwaggerClient.UpdateOrderStatusPutAsync(new UpdateOrderStatusViewModel()
                        {
                            OrderId = orderId,
                            OrderStatus = status,
                            UserId = _appSettings.UserId
                        });
                    })
                    .OperationWithBasicRetryAsync();

            if (result.IsOk == false && result.ErrorType == UpdateOrderStatusResultViewModelErrorType.OrderCancelled)
            {
                // The order id fills the first placeholder of the localized message.
                string cancelOrderMessageText = string.Format(_localizeService.Translate("Order_OrderWasCancelledByOperator"), orderId);
                string okCaption = _localizeService.Translate("Ok");

                await _userDialogs.AlertAsync(cancelOrderMessageText, null, okCaption);

                return false;
            }

            return true;
        }

        /// <summary>
        /// By default there is no separate approval step, and the task completes with a null
        /// result, which callers must allow for.
        /// </summary>
        public virtual Task<PaymentResult> ApprovePaymentAsync(OrderResultViewModel orderResult)
        {
            return Task.FromResult<PaymentResult>(null);
        }

        /// <summary>
        /// Returns false and changes nothing when the user declines. On confirmation it returns
        /// true after the cleanup, whatever the status update reports.
        /// </summary>
        public async Task<bool> CancelOrderAsync(OrderResultViewModel orderResult)
        {
            string orderCancelationRegretsMessage = _localizeService.Translate("PaymentMethod_CancelOrderRegrets");
            string confirmOrderCancelationMessage = _localizeService.Translate("PaymentMethod_CancelOrderQuestion");
            string yesCaption = _localizeService.Translate("Yes");
            string noCaption = _localizeService.Translate("No");

            bool isOrderCancelConfirmed = await _userDialogs.ConfirmAsync(confirmOrderCancelationMessage, null, yesCaption, noCaption);
            
            if (isOrderCancelConfirmed)
            {
                var orderItems = _orderManager.GetOrderItems(orderResult.OrderId);
                foreach (var orderItem in orderItems)
                {
                    // Clearing OrderId detaches the items from the cancelled order while keeping
                    // them in the order manager.
                    orderItem.OrderId = null;
                }
                await _orderManager.SaveOrderManagerStateAsync();

                // The result is ignored, so the local cleanup below still happens even when the
                // server reports that the operator had already cancelled the order.
                await UpdateOrderStatusAsync(orderResult.OrderId, UpdateOrderStatusViewModelOrderStatus.Canceled);
                _appSettings.PaymentState = null;
                _appSettings.LastOrderId = 0;

                await _userDialogs.AlertAsync(orderCancelationRegretsMessage);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
