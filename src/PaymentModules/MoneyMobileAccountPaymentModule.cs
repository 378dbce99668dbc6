/*
 * Takes payment by SMS from a mobile money account. The number, provider name and message template
 * come from JSON in the payment type's ImplementationTypeParams. MakePaymentAsync walks the user
 * through a provider question and two notices, stores a seven-day PaymentState, sends the SMS, and
 * asks whether payment was made. ApprovePaymentAsync later asks the same question through an
 * action sheet, with the option to cancel the order. A confirmed payment clears the state only if
 * moving the order to PaymentValidation returns true. Exceptions are traced, the order is marked
 * PaymentError where possible, and Error is returned.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Platform.Platform;
using Newtonsoft.Json;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;

namespace Renrador.Mobile.Core.PaymentModules
{
    /// <summary>
    /// Parsed from ImplementationTypeParams. Number is the SMS recipient, Provider fills the first
    /// question, and Text is the message template that takes the amount as {0}.
    /// </summary>
    public class MoneyMobileAccountImplementationTypeParams
    {
        public string Number { get; set; }
        public string Provider { get; set; }
        public string Text { get; set; }
    }

    public class MoneyMobileAccountPaymentModule : BasePaymentModule
    {
        private readonly ILocalizeService _localizeService;
        private readonly IUserDialogs _userDialogs;
        private readonly IMvxTrace _mvxTrace;
        private readonly ISmsSender _smsSender;
        private readonly IMvxJsonConverter _mvxJsonConverter;
    
        private readonly IAppSettings _appSettings;

        public MoneyMobileAccountPaymentModule(
            ILocalizeService localizeService,
            IUserDialogs userDialogs,
            IMvxTrace mvxTrace,
            IOrdersSwaggerClient orderSwaggerClient,
            IAppSettings appSettings,
            ISmsSender smsSender,
            IMvxJsonConverter mvxJsonConverter, IOrderManager orderManager)
            : base(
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
            _smsSender = smsSender;
            _mvxJsonConverter = mvxJsonConverter;
            _appSettings = appSettings;
        }

        /// <summary>
        /// Always enabled, whatever ImplementationTypeParams holds; a bad value only fails later,
        /// inside MakePaymentAsync.
        /// </summary>
        public override bool IsEnabled => true;

        public override async Task<PaymentResult> MakePaymentAsync(OrderResultViewModel orderResult)
        {
            try
            {
                // A parse failure throws into the catch below. A null result also ends there, as a
                // NullReferenceException when param.Provider is read.
                var param =
                    _mvxJsonConverter
                        .DeserializeObject<MoneyMobileAccountImplementationTypeParams>(PaymentType
                            .ImplementationTypeParams);

                var yes = _localizeService.Translate("Yes");
                var no = _localizeService.Translate("No");
                var ok = _localizeService.Translate("Ok");

                if (!await _userDialogs.ConfirmAsync(
                    message: String.Format(_localizeService.Translate("PaymentMethod_MoneyMobileAccountPaymentQuestion1"), param.Provider),
                    null,
                    yes,
                    no))
                {
                    // Declining here returns before any state is stored or any SMS is sent.
                    return new PaymentResult
                    {
                        Status = PaymentStatus.Cancelled
                    };
                }

                // Both notices are acknowledgements only; they show no choice and nothing branches
                // on them.
                await _userDialogs.AlertAsync(message: _localizeService.Translate("PaymentMethod_MoneyMobileAccountPaymentQuestion2"), okText: ok);
                await _userDialogs.AlertAsync(message: _localizeService.Translate("PaymentMethod_MoneyMobileAccountPaymentQuestion3"), okText: ok);

                // Stored before the SMS is sent, so if sending throws, the catch returns Error
                // with the state still set.
                _appSettings.PaymentState = new PaymentState()
                {
                    OrderResult = orderResult,
                    PaymentTypeId = base.PaymentType.Id,
                    DeliveryTypeId = base.DeliveryType.Id,
                    Expired = DateTime.Now.AddDays(7)
                };

                // The amount sent excludes the extra fee. For example, a total of 150 with an
                // extra fee of 10 formats the template with 140, in the current culture's number
                // format.
                await _smsSender.SendSmsAsync(
                    String.Format(param.Text, orderResult.TotalCost - orderResult.ExtraFeeCost),
                    param.Number);

                var dialogTitle = _localizeService.Translate("PaymentMethod_PayConfirmedQuestion");
                var dialogYes = _localizeService.Translate("Yes");
                var dialogNo = _localizeService.Translate("No");

                if (await _userDialogs.ConfirmAsync(dialogTitle, null, dialogYes, dialogNo))
                {
                    // An order the operator has cancelled keeps its state and fails.
                    if (!await UpdateOrderStatusAsync(orderResult.OrderId, UpdateOrderStatusViewModelOrderStatus.PaymentValidation))
                    {
                        return new PaymentResult
                        {
                            Status = PaymentStatus.Error
                        };
                    }

                    _appSettings.PaymentState = null;

                    return new PaymentResult
                    {
                        Status = PaymentStatus.Success
                    };
                }
                else
                {
                    // Answering No keeps the stored state and leaves the order status unchanged.
                    return new PaymentResult
                    {
                        Status = PaymentStatus.Cancelled
                    };
                }
            }
            catch (Exception ex)
            {
                // Covers failures from parsing, formatting, dialogs, the SMS sender and status
                // updates alike.
                _mvxTrace.Trace(MvxTraceLevel.Error, "MoneyMobileAccountPaymentModule", ex.Message, ex);

                // The nested try keeps a failing status update from escaping, so the method still
                // returns Error.
                try
                {
                    await UpdateOrderStatusAsync(orderResult.OrderId, UpdateOrderStatusViewModelOrderStatus.PaymentError);
                }
                catch (Exception innerEx)
                {
                    _mvxTrace.Trace(MvxTraceLevel.Error, "MoneyMobileAccountPaymentModule", innerEx.Message, innerEx);
                }

                return new PaymentResult
                {
                    Status = PaymentStatus.Error
                };
            }
        }

        /// <summary>
        /// Asks whether the pending SMS payment was made. Confirming clears the state only if the
        /// order reaches PaymentValidation; cancelling the order is left to the base class.
        /// </summary>
        public override async Task<PaymentResult> ApprovePaymentAsync(OrderResultViewModel orderResult)
        {
            try
            {
                var title = _localizeService.Translate("PaymentMethod_PayConfirmedQuestion");

                var dialogYes = _localizeService.Translate("Yes");
                var dialogNo = _localizeService.Translate("No");
                var changePaymentMethod = _localizeService.Translate("PaymentMethod_ChangePaymentMethod");
                var cancelOrder = _localizeService.Translate("PaymentMethod_CancelOrder");
                var cancel = _localizeService.Translate("Cancel");

                // The sheet shows these two choices plus the separate Cancel button.
                // ActionSheetAsync returns the chosen label, which the branches below compare.
                string[] buttons = { dialogYes, cancelOrder };

                var action = await _userDialogs.ActionSheetAsync(title, cancel, null, null, buttons);

                if (action == dialogYes)
                {
                    // An order the operator has cancelled keeps its state and fails.
                    if (!await UpdateOrderStatusAsync(orderResult.OrderId, UpdateOrderStatusViewModelOrderStatus.PaymentValidation))
                    {
                        return new PaymentResult()
                        {
                            Status = PaymentStatus.Error
                        };
                    }

                    _appSettings.PaymentState = null;

                    return new PaymentResult()
                    {
                        Status = PaymentStatus.Success
                    };
                }
                else if (action == changePaymentMethod)
                {
                    // Drops the pending payment so a different method can be chosen, without
                    // changing the order status.
                    _appSettings.PaymentState = null;
                    return new PaymentResult()
                    {
                        Status = PaymentStatus.Cancelled
                    };
                }
                else if (action == cancelOrder)
                {
                    await CancelOrderAsync(orderResult);

                    return new PaymentResult()
                    {
                        Status = PaymentStatus.Cancelled
                    };
                }
                else
                {
                    // Reached for Cancel or a dismissed sheet; the state is kept.
                    return new PaymentResult()
                    {
                        Status = PaymentStatus.Cancelled
                    };
                }
            }
            catch (Exception ex)
            {
                _mvxTrace.Trace(MvxTraceLevel.Error, "MoneyMobileAccountPaymentModule", ex.Message, ex);

                try
                {
                    await UpdateOrderStatusAsync(orderResult.OrderId, UpdateOrderStatusViewModelOrderStatus.PaymentError);
                }
                catch (Exception innerEx)
                {
                    _mvxTrace.Trace(MvxTraceLevel.Error, "MoneyMobileAccountPaymentModule", innerEx.Message, innerEx);
                }

                return new PaymentResult
                {
                    Status = PaymentStatus.Error
                };
            }
        }
    }
}
