/*
 * Runs a payment-method screen for an order that is described by the parameter passed to Prepare.
 * PostStart loads the server's payment types, pairs each with a payment module and keeps only the
 * enabled ones. On the first tap of a type, the order is posted to the server; on later taps only
 * its payment type is changed. The tap then pushes the order status toward "files uploaded",
 * re-uploading any files the server reports missing, records the order id and hands the order to
 * the module's payment flow. The field _orderResult is shared by the tap, cancel and back paths:
 * while it is set, leaving the screen goes through the module's order cancellation.
 */
using Acr.UserDialogs;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.ViewModels.Hints;
using MvvmCross.Platform.Platform;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using Renrador.Mobile.Core.ViewModels.Interfaces;
using Renrador.Mobile.Core.ViewModels.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.ViewModels
{
    public class PaymentMethodSelectorViewModel : BaseViewModel<ViewModelNavigation.PaymentSelectorParam>, IBackButtonViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IUserDialogs _userDialogs;
        private readonly IServerDataHolder _serverDataHolder;
        private readonly IFileUploadManager _fileUploadManager;
        private readonly ILocalizeService _localizeService;
        private readonly IOrdersSwaggerClient _orderSwaggerClient;
        private readonly IAppSettings _appSettings;
        /// <summary>
        /// Set only in Prepare and read by PostStart and the tap command, so Prepare must run
        /// before either of them.
        /// </summary>
        private ViewModelNavigation.PaymentSelectorParam _parameter;
        private readonly IPaymentManager _paymentManager;
        /// <summary>
        /// Stays null until an order post succeeds. Whether it is null decides between posting a
        /// new order and updating the payment type, and whether back and cancel try to cancel an
        /// order.
        /// </summary>
        private OrderResultViewModel _orderResult;
        private readonly IOrderManager _orderManager;
        private readonly IScreenIdleTimerManager _screenIdleTimerManager;
        private readonly IMvxTrace _mvxTrace;
        private readonly IMvxJsonConverter _mvxJsonConverter;

        List<PaymentTypeOrderModel> _paymentTypes;
        public List<PaymentTypeOrderModel> PaymentTypes
        {
            get => _paymentTypes;
            set
            {
                // List<T> does not override Equals, so this is a reference check: assigning the
                // same list instance is ignored, while any new list, even one with equal contents,
                // raises the change.
                if (Equals(_paymentTypes, value))
                    return;

                _paymentTypes = value;
                RaisePropertyChanged(() => PaymentTypes);
            }
        }

        int? _currentOrderId;
        public int? CurrentOrderId
        {
            get => _currentOrderId;
            set
            {
                // For int? this compares values, so setting null over null, or 5 over 5, raises
                // nothing.
                if (Equals(_currentOrderId, value))
                    return;

                _currentOrderId = value;
                RaisePropertyChanged(() => CurrentOrderId);
            }
        }

        public PaymentMethodSelectorViewModel(IMvxNavigationService navigationService, ILocalizeService localizeService, IUserDialogs userDialogs,
            IServerDataHolder serverDataHolder, IOrdersSwaggerClient orderSwaggerClient, IAppSettings appSettings, IFileUploadManager fileUploadManager,
            IPaymentManager paymentManager, IOrderManager orderManager, IScreenIdleTimerManager screenIdleTimerManager, IMvxTrace mvxTrace,
            IMvxJsonConverter mvxJsonConverter)
        {
            _navigationService = navigationService;
            _userDialogs = userDialogs;
            _serverDataHolder = serverDataHolder;
            _fileUploadManager = fileUploadManager;
            _localizeService = localizeService;
            _orderSwaggerClient = orderSwaggerClient;
            _appSettings = appSettings;
            _paymentManager = paymentManager;
            _orderManager = orderManager;
            _screenIdleTimerManager = screenIdleTimerManager;
            _mvxTrace = mvxTrace;
            _mvxJsonConverter = mvxJsonConverter;
        }

        public IMvxAsyncCommand<Xamarin.Forms.ItemTappedEventArgs> SelectedItemExecuteCommand
        {
            get
            {
                // The getter builds a new command object each time it is read.
                return new MvxAsyncCommand<ItemTappedEventArgs>(async (args) =>
                {
                    var selectedPaymentType = (PaymentTypeOrderModel)args.Item;

                    // A tap on a type whose module rejects the print cost is dropped before any
                    // busy state, loading indicator or display lock is set, so there is nothing to
                    // undo.
                    if (!selectedPaymentType.PaymentModule.CheckAvailability(selectedPaymentType.TotalPrintCost))
                        return;

                    // Every early return below resets IsBusy and releases the display, keeping
                    // these two calls balanced.
                    IsBusy = true;
                    _screenIdleTimerManager.ActivateDisplay();
                    if (_orderResult == null)
                    {
                        _userDialogs.ShowLoading();
                        var deliveryCountry = await _serverDataHolder.GetDeliveryCountryAsync();
                        // This is a lazy projection: one detail per selected photo, with each file
                        // identified by its CompositeId. It is evaluated when Details is filled
                        // below.
                        var details = _parameter.SelectedPhotos.Select(s => new OrderDetailsViewModel()
                        {
                            UploadedFiles = s.Files.Select(ss => new UploadedFileViewModel
                            {
                                FileId = ss.CompositeId,
                                Sorting = ss.Sorting,
                                Dpi = ss.Dpi
                            }).ToList(),
                            Count = s.Count,
                            ProductId = s.Product.Id,
                            SupplierId = s.Product.Supplier.Id,
                            FileOptions = s.GetFileOptionsWithCompositeId()
                        });

                        var order = new OrderViewModel
                        {
                            UserId = _appSettings.UserId,
                            DeliveryCity = _parameter.DeliveryAddress.City,
                            FullName = $"{_parameter.DeliveryAddress.FirstName} {_parameter.DeliveryAddress.MiddleName} {_parameter.DeliveryAddress.LastName}",
                            DeliveryAddressLine1 = _parameter.DeliveryAddress.AddressLine1,
                            DeliveryAddressLine2 = _parameter.DeliveryAddress.AddressLine2,
                            DeliveryZipCode = _parameter.DeliveryAddress.ZipCode,
                            DeliveryTypeId = _parameter.DeliveryType.Id,
                            PaymentTypeId = selectedPaymentType.PaymentModule.PaymentType.Id,
                            Details = details.ToList(),
                            DeliveryCountryId = deliveryCountry.Id,
                            UserCurrency = _localizeService.CurrentRegionInfo.ISOCurrencySymbol,
                            AdditionalDetails = _parameter.DeliveryAddress.ComplexAdditionalDetails
                        };

                        try
                        {
                            // The post goes through the basic retry helper. Any failure leaves
                            // _orderResult null, and the null check after the catches handles
                            // that.
                            _orderResult = await TaskRetryExtensions.OperationWithBasicRetryAsync(() =>
                            _orderSwaggerClient.PostAsync(order).ToFunc());
                        }
                        catch (SwaggerException<OrderExceptionResultViewModel> ex)
                        {
                            // If the server names files it lacks, those files are re-uploaded and
                            // the same order is posted once more. A failure of that second post is
                            // only traced, so it ends at the null check below.
                            if (ex.Result.ShortfallFileIds != null && ex.Result.ShortfallFileIds.Any())
                            {
                                await ReUploadShortfallFilesAsync(ex.Result.ShortfallFileIds);
                                try
                                {
                                    _orderResult = await TaskRetryExtensions.OperationWithBasicRetryAsync(() =>
                                    _orderSwaggerClient.PostAsync(order).ToFunc());
                                }
                                catch (Exception exs2)
                                {
                                    _mvxTrace.Trace(MvxTraceLevel.Error, "PaymentMethodSelector rePostAsync", exs2.Message);
                                }
                            }
                            else
                            {
                                await _userDialogs.AlertAsync(_localizeService.Translate("ServerNotAccessible_Message"));
                            }
                        }
                        catch (Exception ex)
                        {
                            _mvxTrace.Trace(MvxTraceLevel.Error, "PaymentMethodSelector PostAsync", ex.Message);
                        }

                        // Reached by a failed post, a failed re-post or a rejection without
                        // shortfall files. In each case no order exists, so loading, busy and the
                        // display lock are undone and the tap ends.
                        if (_orderResult == null)
                        {
                            _userDialogs.HideLoading();
                            await _userDialogs.AlertAsync(_localizeService.Translate("ServerNotAccessible_Message"));
                            IsBusy = false;
                            _screenIdleTimerManager.ReleaseDisplay();
                            return;
                        }
                    }
                    else
                    {
                        // Later taps reuse the existing order and only switch its payment type, so
                        // changing the method does not post a second order.
                        _userDialogs.ShowLoading();

                        try
                        {
                            _orderResult = await TaskRetryExtensions.OperationWithBasicRetryAsync(() =>
                            _orderSwaggerClient.UpdatePaymentTypePutAsync(new UpdatePaymentTypeViewModel
                            {
                                OrderId = _orderResult.OrderId,
                                UserId = _appSettings.UserId,
                                PaymentTypeId = selectedPaymentType.PaymentModule.PaymentType.Id
                            }).ToFunc());
                        }
                        catch (Exception ex)
                        {
                            // On failure the previous _orderResult is kept and the attempt ends, so
                            // the order is not paid with a payment type it does not carry.
                            _mvxTrace.Trace(MvxTraceLevel.Error, "UpdatePaymentTypePutAsync", ex.Message, ex);
                            _userDialogs.HideLoading();
                            await _userDialogs.AlertAsync(_localizeService.Translate("ServerNotAccessible_Message"));
                            IsBusy = false;
                            _screenIdleTimerManager.ReleaseDisplay();
                            return;
                        }
                    }

                    // A failure here is alerted but does not stop the flow: the id is still
                    // recorded and payment still starts for the order.
                    try
                    {
                        await UpdateOrderStatusToFileUploadedAsync(_orderResult.OrderId);
                    }
                    catch (Exception ex)
                    {
                        _mvxTrace.Trace(MvxTraceLevel.Error, "PaymentMethodSelector", ex.Message, ex);
                        var message = _localizeService.Translate("ServerNotAccessible_Message");
                        await _userDialogs.AlertAsync(message);
                    }

                    // The id is stored in the view model, in the persisted order manager state and
                    // in settings before the payment module runs.
                    CurrentOrderId = _orderResult.OrderId;
                    _orderManager.SetOrderId(_orderResult.OrderId);
                    await _orderManager.SaveOrderManagerStateAsync();

                    _appSettings.LastOrderId = _orderResult.OrderId;

                    // Loading and the display lock are released before payment, while IsBusy stays
                    // true until MakePaymentAsync returns.
                    _userDialogs.HideLoading();
                    _screenIdleTimerManager.ReleaseDisplay();

                    var result = await selectedPaymentType.PaymentModule.MakePaymentAsync(_orderResult);
                    IsBusy = false;

                    // Success clears this order's items, saves that state and then navigates.
                    // Deferred pops to the root and leaves the items in place. Error alerts and
                    // stays on the screen. Any other status does nothing further.
                    if (result.Status == PaymentModules.PaymentStatus.Success)
                    {
                        _orderManager.ClearOrderItems(_orderResult.OrderId);
                        await _orderManager.SaveOrderManagerStateAsync();
                        await _navigationService.Navigate<OrderCompletedViewModel>(null);
                    }
                    else if (result.Status == PaymentModules.PaymentStatus.Deferred)
                    {
                        _navigationService.ChangePresentation(new MvxPopToRootPresentationHint(true));
                    }
                    else if (result.Status == PaymentModules.PaymentStatus.Error)
                    {
                        await _userDialogs.AlertAsync(_localizeService.Translate("PaymentMethod_UnexpectedException"));
                    }
                });
            }
        }

        public ICommand CancelOrderCommand
        {
            get
            {
                return new MvxAsyncCommand(async () =>
                {
                    // With no order yet there is nothing to cancel, so the command does nothing.
                    if (_orderResult != null)
                    {
                        // Cancellation always goes through the first listed module, whichever type
                        // was tapped. The list cannot be empty here, because _orderResult is only
                        // set after a type from it was tapped.
                        if (await PaymentTypes.First().PaymentModule.CancelOrderAsync(_orderResult))
                        {
                            _navigationService.ChangePresentation(new MvxPopToRootPresentationHint(true));
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Asks the server to move the order forward and re-uploads any files it reports as
        /// missing, recursing with a higher retryCount each time. The first two calls send
        /// WaitingForFiles and the third, the last, sends OrderHasAllFiles. Example: shortfall on
        /// calls 0 and 1, so the call with retryCount 2 sends OrderHasAllFiles.
        /// </summary>
        private async Task UpdateOrderStatusToFileUploadedAsync(int orderId, int retryCount = 0)
        {
            _mvxTrace.Trace(MvxTraceLevel.Diagnostic, "PaymentMethodSelector", $"UpdateOrderStatusToFileUploadedAsync {orderId}");
            var updateStatusResult = await TaskRetryExtensions.OperationWithBasicRetryAsync(() =>
                _orderSwaggerClient.UpdateOrderStatusPutAsync(new UpdateOrderStatusViewModel
                {
                    OrderId = orderId,
                    OrderStatus = retryCount == 2
                        ? UpdateOrderStatusViewModelOrderStatus.OrderHasAllFiles
                        : UpdateOrderStatusViewModelOrderStatus.WaitingForFiles,
                    UserId = _appSettings.UserId
                }).ToFunc());

            // A null result ends the method with no shortfall or cancellation handling.
            if (updateStatusResult == null)
                return;

            // The count is raised before the check. Calls with counts 0 and 1 can each lead to one
            // more call; the call with count 2 becomes 3, fails the check, and the recursion
            // stops.
            retryCount++;
            // Only a FilesShortfall error triggers a re-upload and another status call, and only
            // until the OrderHasAllFiles call has been made.
            if (!updateStatusResult.IsOk && updateStatusResult.ErrorType == UpdateOrderStatusResultViewModelErrorType.FilesShortfall && retryCount <= 2)
            {
                await ReUploadShortfallFilesAsync(updateStatusResult.FilesIdShortfall);
                // After the nested call returns, this call still checks its own result for a
                // cancellation below.
                await UpdateOrderStatusToFileUploadedAsync(orderId, retryCount);
            }

            // A cancelled order is reported with its id formatted into the localized message. The
            // error is not thrown, so the caller goes on to record the id and start payment.
            if (!updateStatusResult.IsOk && updateStatusResult.ErrorType == UpdateOrderStatusResultViewModelErrorType.OrderCancelled)
            {
                var message = string.Format(_localizeService.Translate("Order_OrderWasCancelledByOperator"), orderId);
                var okText = _localizeService.Translate("Ok");
                await _userDialogs.AlertAsync(message, okText: okText);
            }
        }

        /// <summary>
        /// A null list returns at once, and an empty list matches no files, so nothing is uploaded.
        /// </summary>
        private async Task ReUploadShortfallFilesAsync(List<string> shortfallFileIds)
        {
            if (shortfallFileIds == null)
                return;

            // This is a lazy query over the current order's items, re-evaluated by the foreach. It
            // yields each file whose CompositeId appears in the server's list.
            var transFilesToReupload = _orderManager.GetOrderItems(CurrentOrderId).SelectMany(s => s.Files).Where(w => shortfallFileIds.Any(a => a == w.CompositeId));
            foreach (var transFile in transFilesToReupload)
            {
                // Each upload is isolated, so a failing file is skipped silently and the remaining
                // files are still sent.
                try
                {
                    // The owning item is looked up again to read its product's
                    // IsOriginalFileRequired flag for this upload.
                    var item = _orderManager.GetOrderItems(CurrentOrderId).First(w => w.Files.Any(f => f.CompositeId == transFile.CompositeId));
                    await _fileUploadManager.UploadAsync(transFile, item.Product.IsOriginalFileRequired, CancellationToken.None);
                }
                catch (Exception)
                {
                }
            }
        }


        /// <summary>
        /// Because this is async void, the caller does not wait for the load. IsBusy covers it on
        /// screen, and PaymentTypes stays null until the server answers.
        /// </summary>
        public override async void PostStart()
        {
            base.PostStart();
            IsBusy = true;

            var serverPaymentTypes = await _serverDataHolder.GetPaymentTypesAsync();
            // Types are ordered by their server Sorting, and each gets the same totals from the
            // parameter. Types whose module is missing or disabled are dropped after mapping.
            PaymentTypes = serverPaymentTypes.OrderBy(o => o.Sorting).Select(s => new PaymentTypeOrderModel
            {
                PaymentModule = _paymentManager.Get(s, _parameter.DeliveryType),
                TotalPrintCost = _parameter.TotalPrintCost,
                TotalDeliveryCost = _parameter.TotalDeliveryCost,
                SuppliersCount = _parameter.SuppliersCount
            })
           .Where(w => w.PaymentModule != null && w.PaymentModule.IsEnabled).ToList();

            IsBusy = false;
        }

        public override void Prepare(ViewModelNavigation.PaymentSelectorParam parameter)
        {
            _parameter = parameter;
        }

        /// <summary>
        /// Returns true on both paths, so the default back handling never runs. Without an order
        /// the screen closes at once; with one, it closes only after a successful cancellation.
        /// </summary>
        public bool OnBackButtonPressed()
        {
            if (_orderResult != null)
            {
                BackCancelOrderQuestion();
                return true;
            }
            else
            {
                Close();
                return true;
            }
        }

        /// <summary>
        /// Being async void, this lets OnBackButtonPressed return right away. Close runs later, and
        /// only if the first module reports that the cancellation succeeded.
        /// </summary>
        private async void BackCancelOrderQuestion()
        {
            if (await PaymentTypes.First().PaymentModule.CancelOrderAsync(_orderResult))
            {
                Close();
            }
        }
    }
}
