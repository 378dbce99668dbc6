/*
 * Takes payment for an order in one of three ways, chosen by the payment type's
 * ImplementationTypeParams: an emailed invoice the user confirms in a dialog, an in-app web page
 * whose final URL decides the outcome, or, for any other value, an external browser followed by a
 * "did you pay" question. The invoice, web-page and browser flows store a PaymentState in app
 * settings that expires in seven days. The web-page and browser flows clear it only when the order
 * reaches PaymentValidation, and ApprovePaymentAsync does the same. Status changes go through the
 * base class's UpdateOrderStatusAsync, and a false result there becomes Error. Any exception is
 * traced, the order is marked PaymentError if possible, and Error is returned.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Core.Navigation;
using MvvmCross.Platform.Platform;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using Renrador.Mobile.Core.ViewModels;
using Renrador.Mobile.Core.ViewModels.Modules.Payments;
using Renrador.Mobile.Core.ViewModels.Navigation;
using Xamarin.Essentials;

namespace Renrador.Mobile.Core.PaymentModules
{
    public class LiqPayPaymentModule : BasePaymentModule
    {
        /// <summary>
        /// Copies of dependencies that are also passed to the base constructor, kept for this
        /// class's own calls.
        /// </summary>
        private readonly ILocalizeService _localizeService;
        private readonly IUserDialogs _userDialogs;
        private readonly IMvxTrace _mvxTrace;
        private readonly IOrdersSwaggerClient _orderSwaggerClient;
        private readonly IAppSettings _appSettings;
        private readonly INotificationManager _notificationManager;
        private readonly IMvxNavigationService _mvxNavigationService;

        public LiqPayPaymentModule(
            ILocalizeService localizeService,
            IUserDialogs userDialogs,
            IMvxTrace mvxTrace,
            IOrdersSwaggerClient orderSwaggerClient,
            IAppSettings appSettings,
            INotificationManager notificationManager,
            IMvxNavigationService mvxNavigationService, 
            IOrderManager orderManager) : base(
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
            _notificationManager = notificationManager;
            _mvxNavigationService = mvxNavigationService;
        }

        /// <summary>
        /// Enabled only for these four values, and null counts. Contains uses the default string
        /// comparer, which matches null without throwing. Any other text, such as a JSON object,
        /// disables the module.
        /// </summary>
        public override bool IsEnabled =>  new string[] { null, "BankCard", "Masterpass", "EmailInvoice" }.Contains(this.PaymentType.ImplementationTypeParams);

        public override async Task<PaymentResult> MakePaymentAsync(OrderResultViewModel orderResult)
        {
            // One try block covers all three flows, so an exception in any of them ends in the
            // shared catch below.
            try
            {
                //EmailInvoice
                if (PaymentType.ImplementationTypeParams == "EmailInvoice")
                {
                    // The translated text is a format string for the order, delivery and packing
                    // costs as {0}, {1} and {2}. A translation that uses an index above 2 throws
                    // FormatException, and the catch turns that into Error.
                    var dialogText = _localizeService.Translate("PaymentMethod_LiqPayInvoicer");
                    var orderCost = orderResult.TotalCost.FormatCurrency(_localizeService.CurrentRegionInfo.ISOCurrencySymbol);
                    var deliveryCost = orderResult.DeliveryCost.FormatCurrency(_localizeService.CurrentRegionInfo.ISOCurrencySymbol);
                    var packingCost = orderResult.PackingCost.FormatCurrency(_localizeService.CurrentRegionInfo.ISOCurrencySymbol);

                    var ok = _localizeService.Translate("Ok");
                    var cancel = _localizeService.Translate("Cancel");

                    if (await _userDialogs.ConfirmAsync(
                        String.Format(dialogText, orderCost, deliveryCost, packingCost),
                        okText: ok,
                        cancelText: cancel))
                    {
                        // The state is saved only after the user confirms, so declining the
                        // invoice stores nothing. Expired is seven days from the current local
                        // time.
                        _appSettings.PaymentState = new PaymentState()
                        {
                            OrderResult = orderResult,
                            PaymentTypeId = base.PaymentType.Id,
                            DeliveryTypeId = base.DeliveryType.Id,
                            Expired = DateTime.Now.AddDays(7)
                        };

                        await UpdateOrderStatusAsync(orderResult.OrderId, UpdateOrderStatusViewModelOrderStatus.WaitingForPayment);

                        // Shows the "check your email" notification with a fixed id and a time ten
                        // seconds from now.
                        _notificationManager.ShowNotification(_localizeService.Translate("PaymentMethod_LiqPayInvoicerCheckEmailTitle"), _localizeService.Translate("PaymentMethod_LiqPayInvoicerCheckEmailBody"), NotificationIds.PaymentInvoiceSentId, DateTime.Now.AddSeconds(10));

                        return new PaymentResult()
                        {
                            Status = PaymentStatus.Deferred
                        };
                    }
                    else
                    {
                        return new PaymentResult()
                        {
                            Status = PaymentStatus.Cancelled
                        };
                    }
                }
                // The web-page flow for card and Masterpass payments.
                if (PaymentType.ImplementationTypeParams == "BankCard" || PaymentType.ImplementationTypeParams == "Masterpass")
                {
                    // The state is stored before the page opens. It is cleared only when a
                    // recognised provider success arrives, so null, "returned" and unknown results
                    // all keep it.
                    _appSettings.PaymentState = new PaymentState()
                    {
                        OrderResult = orderResult,
                        PaymentTypeId = base.PaymentType.Id,
                        DeliveryTypeId = base.DeliveryType.Id,
                        Expired = DateTime.Now.AddDays(7)
                    };

                    // With order 42, user id u7 and locale path en, this gives
                    // {BackendApiUrl}/en/Payments/LigPay/42/u7.
                    var paymentUrl = $"{_appSettings.BackendApiUrl}/{_localizeService.GetLocalePathString()}/Payments/LigPay/{orderResult.OrderId}/{_appSettings.UserId}";

                    // The first pattern matches the provider's checkout result page and captures
                    // success, hold_wait or sandbox as LiqpayStatus. The second matches the
                    // backend's own status path and captures RenradorStatus. These group names are
                    // the keys read from navResult.Values below.
                    var navResult = await _mvxNavigationService.Navigate<WebBrowserViewModel, ViewModelNavigation.WebBrowserViewModelParams, ViewModelNavigation.WebBrowserViewModelResult>(new ViewModelNavigation.WebBrowserViewModelParams()
                    {
                        Title = PaymentType.Name,
                        Url = paymentUrl,
                        InAppUrlSegments = new System.Collections.Generic.List<string>() {
                            @"https://www.liqpay.ua/\w{2}/checkout/(?<LiqpayStatus>success|hold_wait|sandbox)/.*$",
                            _appSettings.BackendApiUrl + "/" + _localizeService.GetLocalePathString() + 
                            @"/Payments/LigPay/\d+/.+/Status/(?<RenradorStatus>\w+)$"
                        },
                        InAppUrl = @".*$"
                    });

                    // No navigation result means no outcome was reported; the order status is left
                    // unchanged and the state is kept.
                    if(navResult == null)
                    {
                        return new PaymentResult()
                        {
                            Status = PaymentStatus.Cancelled
                        };
                    }

                    // This check runs before the provider check, so "returned" in any letter case
                    // (for example "Returned") wins even if a provider status is also present.
                    if (navResult.Values.ContainsKey("RenradorStatus") && navResult.Values["RenradorStatus"].ToLower() == "returned")
                    {
                        return new PaymentResult()
                        {
                            Status = PaymentStatus.Cancelled
                        };
                    }

                    // The accepted values match the alternation in the first pattern, and ToLower
                    // makes the check case-insensitive; for example, "HOLD_WAIT" counts as
                    // success.
                    if (navResult.Values.ContainsKey("LiqpayStatus") && new string[] { "success", "hold_wait", "sandbox" }.Contains(navResult.Values["LiqpayStatus"].ToLower()))
                    {
                        // Cleared before the status update, so a false result below still leaves
                        // no pending state.
                        _appSettings.PaymentState = null;
                        // A false result means the operator has cancelled the order.
                        if (!await UpdateOrderStatusAsync(orderResult.OrderId, UpdateOrderStatusViewModelOrderStatus.PaymentValidation))
                        {
                            return new PaymentResult()
                            {
                                Status = PaymentStatus.Error
                            };
                        }

                        return new PaymentResult()
                        {
                            Status = PaymentStatus.Success
                        };
                    }
                    
                    // Any other outcome, such as an unknown RenradorStatus or no captured key, is
                    // treated as a cancellation and keeps the state.
                    return new PaymentResult()
                    {
                        Status = PaymentStatus.Cancelled
                    };
                }
                 
                // Reached for any ImplementationTypeParams not handled above. Of the values
                // IsEnabled accepts, only null gets here.
                _appSettings.PaymentState = new PaymentState()
                {
                    OrderResult = orderResult,
                    PaymentTypeId = base.PaymentType.Id,
                    DeliveryTypeId = base.DeliveryType.Id,
                    Expired = DateTime.Now.AddDays(7)
                };

                var url = $"{_appSettings.BackendApiUrl}/{_localizeService.GetLocalePathString()}/Payments/LigPay/{orderResult.OrderId}/{_appSettings.UserId}";

                // On iOS the URL opens in the system-preferred browser; on other platforms it
                // opens in an external browser app.
                if (Xamarin.Essentials.DeviceInfo.Platform == "iOS")
                {
                    await Browser.OpenAsync(url, BrowserLaunchType.SystemPreferred);
                }
                else
                    await Xamarin.Essentials.Browser.OpenAsync(url, BrowserLaunchType.External);

                var dialogTitle = _localizeService.Translate("PaymentMethod_PayConfirmedQuestion");
                var dialogYes = _localizeService.Translate("Yes");
                var dialogNo = _localizeService.Translate("No");

                if (await _userDialogs.ConfirmAsync(dialogTitle, null, dialogYes, dialogNo))
                {
                    // Here the status is updated before the state is cleared, so a failed update,
                    // or an order the operator has cancelled, leaves the state in place. The
                    // BankCard path uses the reverse order.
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
                else
                {
                    // Answering No keeps the stored state and leaves the order status unchanged.
                    return new PaymentResult()
                    {
                        Status = PaymentStatus.Cancelled
                    };
                }
            }
            catch (Exception ex)
            {
                // The state may still be set here, because none of the flows clear it before the
                // failing step.
                _mvxTrace.Trace(MvxTraceLevel.Error, "LiqPayInvoicer", ex.Message, ex);

                // The nested try keeps a failing status update from escaping, so the method still
                // returns Error.
                try
                {
                    await UpdateOrderStatusAsync(orderResult.OrderId, UpdateOrderStatusViewModelOrderStatus.PaymentError);
                }
                catch (Exception innerEx)
                {
                    _mvxTrace.Trace(MvxTraceLevel.Error, "LiqPayInvoicer", innerEx.Message, innerEx);
                }

                return new PaymentResult()
                {
                    Status = PaymentStatus.Error
                };
            }
        }

        /// <summary>
        /// Asks whether a pending payment was made. The user can confirm it, reopen the payment
        /// page or cancel the order. Only a confirmed and accepted payment clears the state.
        /// </summary>
        public override async Task<PaymentResult> ApprovePaymentAsync(OrderResultViewModel orderResult)
        {
            try
            {
                var title = _localizeService.Translate("PaymentMethod_PayConfirmedQuestion");
                var dialogYes = _localizeService.Translate("Yes");
                var changePaymentMethod = _localizeService.Translate("PaymentMethod_ChangePaymentMethod");
                var cancelOrder = _localizeService.Translate("PaymentMethod_CancelOrder");
                var openPayLink = _localizeService.Translate("PaymentMethod_OpenPayLinkAgain");
                var cancel = _localizeService.Translate("Cancel");

                // The Cancel label goes in the separate cancel slot. ActionSheetAsync returns the
                // text of the chosen button, which the branches below compare.
                string[] buttons = { dialogYes, openPayLink, cancelOrder };

                var action = await _userDialogs.ActionSheetAsync(title, cancel, null, null, buttons);

                // Matching is by translated label, so if two labels translate to the same text,
                // the earliest branch wins.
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
                else if (action == openPayLink)
                {
                    // Reopens the payment page, always in an external browser, and returns
                    // Cancelled with the state left in place so approval can be asked again.
                    await Xamarin.Essentials.Browser.OpenAsync($"{_appSettings.BackendApiUrl}/{_localizeService.GetLocalePathString()}/Payments/LigPay/{orderResult.OrderId}/{_appSettings.UserId}", BrowserLaunchType.External);
                    return new PaymentResult()
                    {
                        Status = PaymentStatus.Cancelled
                    };

                }
                else if (action == changePaymentMethod)
                {
                    _appSettings.PaymentState = null;
                    return new PaymentResult()
                    {
                        Status = PaymentStatus.Cancelled
                    };
                }
                else if (action == cancelOrder)
                {
                    // Cancellation is done by the base class; this branch does not clear
                    // PaymentState itself.
                    await CancelOrderAsync(orderResult);

                    return new PaymentResult()
                    {
                        Status = PaymentStatus.Cancelled
                    };
                }
                else
                {
                    // Reached for the Cancel button or a dismissed sheet; the state is kept.
                    return new PaymentResult()
                    {
                        Status = PaymentStatus.Cancelled
                    };
                }
            }
            catch (Exception ex)
            {
                // The same recovery as in MakePaymentAsync: trace, try to mark PaymentError,
                // return Error.
                _mvxTrace.Trace(MvxTraceLevel.Error, "LiqPayInvoicer", ex.Message, ex);

                try
                {
                    await UpdateOrderStatusAsync(orderResult.OrderId, UpdateOrderStatusViewModelOrderStatus.PaymentError);
                }
                catch (Exception innerEx)
                {
                    _mvxTrace.Trace(MvxTraceLevel.Error, "LiqPayInvoicer", innerEx.Message, innerEx);
                }

                return new PaymentResult()
                {
                    Status = PaymentStatus.Error
                };
            }
        }
    }
}
