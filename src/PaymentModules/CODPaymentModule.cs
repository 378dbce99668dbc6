/*
 * Cash-on-delivery module: it is enabled only when the delivery type defines both a COD base rate
 * and a COD percentage, and its surcharge builds on the base payment-type fee. MakePaymentAsync
 * asks two confirmations, first the cost breakdown and then an adult question; declining either
 * returns Cancelled without contacting the server. When both are accepted it moves the order to
 * WaitingForPayment and clears the stored payment state. Any exception there is logged, a
 * PaymentError status is attempted, and the result is Error.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Platform.Platform;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Repositories;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;

namespace Renrador.Mobile.Core.PaymentModules
{
    public class CODPaymentModule : BasePaymentModule
    {
        private readonly ILocalizeService _localizeService;
        private readonly IUserDialogs _userDialogs;
        private readonly IMvxTrace _mvxTrace;
        private readonly IAppSettings _appSettings;

        public CODPaymentModule(
            ILocalizeService localizeService,
            IUserDialogs userDialogs,
            IMvxTrace mvxTrace,
            IOrdersSwaggerClient orderSwaggerClient,
            IAppSettings appSettings,
            IOrderManager orderManager) : base(localizeService, userDialogs, mvxTrace, orderSwaggerClient, appSettings, orderManager)
        {
            _localizeService = localizeService;
            _userDialogs = userDialogs;
            _mvxTrace = mvxTrace;
            _appSettings = appSettings;
        }

        /// <summary>
        /// Reads DeliveryType, so the property must be set before this is checked. Both COD values
        /// are required here, although CalculateAdditionalRate tolerates either one missing.
        /// </summary>
        public override bool IsEnabled => base.IsEnabled && DeliveryType.BaseCODRate.HasValue && DeliveryType.CodRatePercentage.HasValue;

        public override double CalculateAdditionalRate(PaymentTypeOrderModel paymentTypeOrderModel)
        {
            double additionalRate = 0;

            // The print cost and the base surcharge are spread over the suppliers, and the COD fee
            // is worked out per supplier and then multiplied back. Example: print 100, base
            // surcharge 10, 2 suppliers, 2% and base 3 give gross 55, fee max(1.1, 3) = 3, result
            // 6. A SuppliersCount of zero gives an infinite or NaN gross cost.
            double rateGrossCost = (paymentTypeOrderModel.TotalPrintCost + base.CalculateAdditionalRate(paymentTypeOrderModel)) / paymentTypeOrderModel.SuppliersCount;

            // Same percentage-then-floor rule as the base class, but using the delivery type's COD
            // values on the per-supplier gross.
            if (DeliveryType.CodRatePercentage.HasValue)
            {
                additionalRate = rateGrossCost * DeliveryType.CodRatePercentage.Value / 100.0;
            }
            if (DeliveryType.BaseCODRate.HasValue)
            {
                additionalRate = Math.Max(additionalRate, DeliveryType.BaseCODRate.Value);
            }

            // Because the result is scaled back up, the BaseCODRate floor applies to each supplier
            // separately and not once per order.
            return additionalRate * paymentTypeOrderModel.SuppliersCount;
        }

        public override async Task<PaymentResult> MakePaymentAsync(OrderResultViewModel orderResult)
        {
            string confirmCODMessage = _localizeService.Translate("PaymentMethod_COD");
            // TotalCost, DeliveryCost and PackingCost fill placeholders 0, 1 and 2 of the
            // localized message, in that order, all formatted with the current region's ISO
            // currency symbol.
            string totalCost = orderResult.TotalCost.FormatCurrency(_localizeService.CurrentRegionInfo.ISOCurrencySymbol);
            string deliveryCost = orderResult.DeliveryCost.FormatCurrency(_localizeService.CurrentRegionInfo.ISOCurrencySymbol);
            string prepaymentCost = orderResult.PackingCost.FormatCurrency(_localizeService.CurrentRegionInfo.ISOCurrencySymbol);
            var formattedText = string.Format(confirmCODMessage, totalCost, deliveryCost, prepaymentCost);

            string okCaption = _localizeService.Translate("Ok");
            string cancelCaption = _localizeService.Translate("Cancel");

            var result = await _userDialogs.ConfirmAsync(formattedText, null, okCaption, cancelCaption);

            if (!result)
            {
                return new PaymentResult()
                {
                    Status = PaymentStatus.Cancelled
                };
            }

            // The Ok and Cancel captions from the first dialog are reused for the adult question.
            var isAdultResult = await _userDialogs.ConfirmAsync(_localizeService.Translate("PaymentMethod_DoYouAdultQuestion"), null, okCaption, cancelCaption);

            if (!isAdultResult)
            {
                return new PaymentResult()
                {
                    Status = PaymentStatus.Cancelled
                };
            }

            try
            {
                // A false result from this call means the order was cancelled by the operator, and
                // the payment fails.
                if (!await UpdateOrderStatusAsync(orderResult.OrderId, UpdateOrderStatusViewModelOrderStatus.WaitingForPayment))
                {
                    return new PaymentResult()
                    {
                        Status = PaymentStatus.Error
                    };
                }

                // PaymentState is cleared only on success; both error paths leave it as it was.
                _appSettings.PaymentState = null;
                return new PaymentResult()
                {
                    Status = PaymentStatus.Success
                };
            }
            catch (Exception ex)
            {
                // Reached when the status update throws, for example when the retry helper gives
                // up. The PaymentError update is best effort, and its own failure is only logged,
                // so the method returns Error instead of throwing. The operator-cancelled path
                // above returns Error without sending PaymentError.
                _mvxTrace.Trace(MvxTraceLevel.Error, nameof(CODPaymentModule), ex.Message, ex);
                try
                {
                    await UpdateOrderStatusAsync(orderResult.OrderId, UpdateOrderStatusViewModelOrderStatus.PaymentError);
                }
                catch (Exception innerEx)
                {
                    _mvxTrace.Trace(MvxTraceLevel.Error, nameof(CODPaymentModule), innerEx.Message, innerEx);
                }

                return new PaymentResult()
                {
                    Status = PaymentStatus.Error
                };
            }
        }
    }
}
