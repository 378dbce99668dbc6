/*
 * Drives the app through its screens to the payment method list and checks what each payment
 * method does: the fees and totals it shows, the dialogs it raises, the order status the server
 * reports and the pending payment kept in the settings. Every test reaches that list through
 * OrderToPaymentAsync or ReviewToPaymentAsync. The small helpers read an order's status from the
 * server, cancel an order as the operator would, or delete an uploaded file. Dialogs are read from
 * TestApp.Dialogs and device actions from the captured console, so each test's assertions follow
 * the order in which it taps and queues answers with TestApp.Answer.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Platform;
using Renrador.Host;
using Renrador.Mobile.Core.CustomControls;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Pages;
using Renrador.Mobile.Core.Pages.Modules.Payments;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using Renrador.Mobile.Core.ViewModels;
using Renrador.Mobile.Core.ViewModels.Modules.Payments;
using Xamarin.Forms;
using Xunit;
using DeliveryAddressViewModel = Renrador.Mobile.Core.ViewModels.DeliveryAddressViewModel;

namespace Renrador.Mobile.Core.Tests
{
    /// <summary>
    /// The payment jobs: an order of 10x15 prints sent by Nova Poshta (delivery 55, packing 10 UAH
    /// below 1000 UAH of prints), then each payment method of Ukraine.
    /// </summary>
    public class PaymentJobsTests : IDisposable
    {
        /// <summary>
        /// The console writer in place before the test; Dispose puts it back so later output goes
        /// where it did before.
        /// </summary>
        private readonly TextWriter _consoleOut = Console.Out;
        /// <summary>
        /// Collects everything printed during one test; the assertions search it for lines such as
        /// "[clipboard] ...", "[sms] ..." or "[browser] ...".
        /// </summary>
        private readonly StringWriter _console = new StringWriter();

        /// <summary>
        /// xUnit builds a new instance for each test, so the console is redirected before every
        /// test and restored by Dispose after it.
        /// </summary>
        public PaymentJobsTests()
        {
            // The device stand-ins (SMS, browser, clipboard, notifications) write to the console.
            Console.SetOut(_console);
        }

        public void Dispose()
        {
            Console.SetOut(_consoleOut);
        }

        [Fact]
        public async Task PaymentMethod_ListsTheCountrysTypesWithRates_CreatesTheOrderOnce_ChangesItsType_AndCancelsIt()
        {
            // Two prints keep the order small enough that the bank card transfer's minimum refuses
            // it, which the first taps below rely on.
            var payment = await OrderToPaymentAsync(2);

            // 2 prints: 9 UAH; delivery and packing 65 UAH.
            Assert.Equal(new[]
            {
                $"- Cash on delivery | Pay when you receive the parcel | Fee: {Money(20)}\nTotal: {Money(94)}",
                $"- Bank card (LiqPay) | Visa, Mastercard | Fee: {Money(2.04)}\nTotal: {Money(76.03)}",
                $"- Invoice by e-mail (LiqPay) | We send you a LiqPay invoice | Fee: {Money(5)}\nTotal: {Money(79)}",
                $"- Transfer to a bank card | Transfer the amount to our card | Total: {Money(74)}",
                $"- Pay through the operator | An operator calls you back | Total: {Money(74)}",
                $"- Mobile account | Pay from your mobile account | Fee: {Money(3.7)}\nTotal: {Money(77.7)}"
            }, PagePrinter.Texts(TestApp.Top));

            // A refused method makes no order: CurrentOrderId is still null after the alert.
            await TestApp.Do("Transfer to a bank card");
            await Shown("[alert] This payment method needs an order of at least " + Money(50));
            Assert.Null(payment.CurrentOrderId);

            // The server has lost the photo before each tap: it names it, the app uploads it again.
            await DeleteUploadedPhotoAsync(null);
            // "false" answers the next confirm with Cancel, yet the order is created before it is
            // asked, which is why CurrentOrderId has a value afterwards.
            TestApp.Answer("false");
            await TestApp.Do("Cash on delivery");
            await Shown($"[confirm] Cash on delivery. Order total: {Money(94)}, delivery: {Money(55)}, to pay in advance: {Money(10)} Continue? -> Cancel");
            var orderId = payment.CurrentOrderId.Value;
            Assert.Contains($"Order No. {orderId}", PagePrinter.Texts(TestApp.Top));
            // WaitingForFiles, which the order preview calls NotAllPhotoUploaded.
            Assert.Equal(OrderPreviewResultViewModelStatus.NotAllPhotoUploaded, await StatusAsync(orderId));

            // Deleting by the new order id finds the same item, now tied to that order; the next
            // method reuses that order instead of making another, as the two asserts after its
            // confirm check.
            await DeleteUploadedPhotoAsync(orderId);
            TestApp.Answer("false");
            await TestApp.Do("Invoice by e-mail (LiqPay)");
            await Shown($"[confirm] We will email you an invoice. Order: {Money(79)}, delivery: {Money(55)}, packing: {Money(10)} Continue? -> Cancel");
            Assert.Equal(orderId, payment.CurrentOrderId);
            Assert.Equal(orderId, Settings.LastOrderId);

            // Back asks whether to cancel the order; "false" answers No, so the payment list stays
            // on top.
            TestApp.Answer("false");
            await TestApp.Do("back");
            await Shown("[confirm] Do you really want to cancel the order? -> No");
            Assert.IsType<PaymentMethodSelectorPage>(TestApp.Top);

            // Cancel cancels the order on the server and returns to the categories; the items stay
            // in the cart but lose their order id.
            await TestApp.Do("Cancel");
            var categories = await TestApp.WaitForPage<CategorySelectorPage, CategorySelectorViewModel>();
            Assert.Contains("[alert] Your order has been cancelled. We hope to see you again.", TestApp.Dialogs.ToString());
            Assert.Equal(OrderPreviewResultViewModelStatus.Canceled, await StatusAsync(orderId));
            Assert.True(categories.HasOrderItems);
            Assert.Null(Mvx.Resolve<IOrderManager>().GetOrderItems().Single().OrderId);
        }

        [Fact]
        public async Task CashOnDelivery_AsksCostAndAge_LeavesTheOrderWaitingForPayment_AndCompletesIt()
        {
            // 250 prints: 1125 UAH, over the mobile account's maximum; delivery is free.
            var payment = await OrderToPaymentAsync(250);
            // 250 prints at 4,50 are 1125, above the mobile account's limit of 1000, so it is
            // refused with an alert and no order is made.
            await TestApp.Do("Mobile account");
            await Shown("[alert] This payment method is available for orders up to " + Money(1000));
            Assert.Null(payment.CurrentOrderId);

            // Both confirms that follow, the cost and the age, are accepted, and the order goes on
            // to the completed page.
            await TestApp.Do("Cash on delivery");
            await TestApp.WaitForPage<OrderCompletedPage, OrderCompletedViewModel>();

            // The cash fee is 2% of 1125, that is 22,50, more than the base fee of 20; with
            // delivery and packing at 0 the total is 1125 + 22,5 = 1147,5.
            Assert.Contains($"[confirm] Cash on delivery. Order total: {Money(1147.5)}, delivery: {Money(0)}, to pay in advance: {Money(0)} Continue? -> OK", TestApp.Dialogs.ToString());
            Assert.Contains("[confirm] Are you 18 or older? -> OK", TestApp.Dialogs.ToString());
            // The order is left waiting for payment and the pending payment is cleared from the
            // settings.
            Assert.Equal(OrderPreviewResultViewModelStatus.WaitingForPayment, await StatusAsync(payment.CurrentOrderId.Value));
            Assert.Null(Settings.PaymentState);
        }

        [Fact]
        public async Task CashOnDelivery_ForAnOrderTheOperatorCancelled_FailsInsteadOfCompletingIt()
        {
            // The first tap, answered with Cancel, only creates the order, so the operator can
            // cancel an existing order before the second tap.
            var payment = await OrderToPaymentAsync(12);
            TestApp.Answer("false");
            await TestApp.Do("Cash on delivery");
            await Shown("Continue? -> Cancel");
            var orderId = payment.CurrentOrderId.Value;
            await CancelByOperatorAsync(orderId);

            // The second tap works on the cancelled order: the app shows both the operator's
            // cancellation and the generic failure, and the user stays on the payment list.
            await TestApp.Do("Cash on delivery");
            await Shown("[alert] The payment failed because of an unexpected error. Please try again later.");
            Assert.Contains($"[alert] Order {orderId} was cancelled by the operator.", TestApp.Dialogs.ToString());
            Assert.IsType<PaymentMethodSelectorPage>(TestApp.Top);
            Assert.Equal(OrderPreviewResultViewModelStatus.Canceled, await StatusAsync(orderId));
        }

        [Fact]
        public async Task CashOnDelivery_FeeOfTwoSuppliers_IsWorkedOutOnEachSuppliersShareOfTheOrder()
        {
            // 300 prints (1350 UAH) and 20 magnets (700 UAH) of the other supplier: 2% of each
            // supplier's 1025 UAH share is 20,50, over the base fee of 20.
            var photos = TestApp.NewFolder();
            TestApp.Photo(photos, "photo.jpg", 1800, 1200);
            await PhotoJobsTests.OpenPhotoListAsync(photos, "Photo printing", "10x15 - 4,50");
            await PhotoJobsTests.SelectAsync("photo.jpg");
            // "Add another item" goes back to the categories, from where OpenProductAsync picks
            // the second product while the prints stay in the cart.
            await TestApp.Do("set Quantity=300", "Add", "Add another item");
            var list = await PhotoJobsTests.OpenProductAsync("Magnets", "Magnet 10x15");
            await PhotoJobsTests.SelectAsync("photo.jpg");
            // "Matte" answers the Finish choice asked when that required option is switched on, as
            // in PhotoJobsTests.J10.
            TestApp.Answer("Matte");
            await TestApp.Do("set Quantity=20", "Extras", "switch Finish", "Add");
            // 2050 = 300 prints at 4,50 (1350) plus 20 magnets at 35 (700).
            await TestApp.WaitFor(() => list.TotalPrice == 2050, "the magnets");
            // The print and the magnet each upload a file, so the helper waits for 2.
            await ReviewToPaymentAsync(2);

            Assert.Contains(PagePrinter.Texts(TestApp.Top), t => t.StartsWith($"- Cash on delivery | Pay when you receive the parcel | Fee: {Money(41)}"));
        }

        [Fact]
        public async Task LiqPay_UnpaidCardPageAndBrowserLeaveThePaymentPending_AndTheEmailInvoiceDefersIt()
        {
            // The same data folder serves both orders of this test, so the second start of the app
            // keeps the settings, the user id and the invoiced order's pending payment.
            var data = TestApp.NewFolder();
            var payment = await OrderToPaymentAsync(12, data);
            // Kept to change the card type's parameters later in the test.
            var card = payment.PaymentTypes.Single(t => t.PaymentModule.PaymentType.Name == "Bank card (LiqPay)");

            // In the app's web page the user goes back.
            var web = await OpenLiqPayPageAsync();
            var orderId = payment.CurrentOrderId.Value;
            // The in-app page opens the server's card checkout path for this order and user, under
            // the app's locale path.
            Assert.Equal($"{TestApp.Server}/{Mvx.Resolve<ILocalizeService>().GetLocalePathString()}/Payments/LigPay/{orderId}/{Settings.UserId}", web.Url);
            Assert.Equal("Bank card (LiqPay)", web.Title);
            // Leaving the page returns to the payment list; the wait also needs IsBusy to drop, so
            // the next tap starts from an idle screen.
            await TestApp.Do("back");
            await TestApp.WaitFor(() => TestApp.Top is PaymentMethodSelectorPage && !payment.IsBusy, "payment methods again");

            // Or taps the "Back to the shop" link of the checkout page, which says "not paid".
            await OpenLiqPayPageAsync();
            await TestApp.Do("Back to the shop");
            await TestApp.WaitFor(() => TestApp.Top is PaymentMethodSelectorPage && !payment.IsBusy, "payment methods after the shop link");
            // Neither way out pays: the order keeps its upload status, and the settings keep the
            // payment pending for this order.
            Assert.Equal(OrderPreviewResultViewModelStatus.NotAllPhotoUploaded, await StatusAsync(orderId));
            Assert.Equal(orderId, Settings.PaymentState.OrderResult.OrderId);

            // The shop's catalogue has no LiqPay type without parameters; sent so, the card type
            // pays in the external browser.
            card.PaymentModule.PaymentType.ImplementationTypeParams = null;
            // "false" answers No to whether the order is paid, so the payment stays unconfirmed
            // and the user stays on the list.
            TestApp.Answer("false");
            await TestApp.Do("Bank card (LiqPay)");
            await Shown("[confirm] Have you paid for the order? -> No");
            // The external browser gets the same checkout address as the in-app page.
            Assert.Contains($"[browser] External {web.Url}", _console.ToString());

            // The invoice total is 124 = 119 for the order plus the invoice fee of 5.
            await TestApp.Do("Invoice by e-mail (LiqPay)");
            var categories = await TestApp.WaitForPage<CategorySelectorPage, CategorySelectorViewModel>();
            Assert.Contains($"[confirm] We will email you an invoice. Order: {Money(124)}, delivery: {Money(55)}, packing: {Money(10)} Continue? -> OK", TestApp.Dialogs.ToString());
            Assert.Contains("[notification] #100", _console.ToString());
            // The accepted invoice moves the order to WaitingForPayment and keeps it pending in
            // the settings, which the category screen offers to confirm.
            Assert.Equal(OrderPreviewResultViewModelStatus.WaitingForPayment, await StatusAsync(orderId));
            Assert.Equal(3, Settings.PaymentState.PaymentTypeId);
            Assert.True(categories.HasNotApprovedPayment);

            // The operator cancels the invoiced order: the user's word that it is paid fails, and
            // the payment stays offered.
            await CancelByOperatorAsync(orderId);
            // "Yes" answers whether the order has been paid.
            TestApp.Answer("Yes");
            await TestApp.Do("Confirm payment");
            await Shown("[alert] The payment failed because of an unexpected error. Please try again later.");
            await TestApp.WaitFor(() => !categories.IsBusy, "category screen");
            Assert.True(categories.HasNotApprovedPayment);

            // A next order, paid through the operator, leaves the invoiced order its items.
            await OrderToPaymentAsync(12, data);
            // The new order is created while the invoiced one is still pending; completing it must
            // not take over the older order's items.
            await TestApp.Do("Pay through the operator");
            await TestApp.WaitForPage<OperatorPaymentPage, OperatorPaymentViewModel>();
            await TestApp.Do("OK");
            await TestApp.WaitForPage<OrderCompletedPage, OrderCompletedViewModel>();
            // The invoiced order still owns its one item after the new order completes.
            Assert.Single(Mvx.Resolve<IOrderManager>().GetOrderItems(orderId));
        }

        [Fact]
        public async Task ManualBankCardTransfer_ShowsCardAndPurpose_CopiesThem_AndSendsThePaymentReference()
        {
            // 12 prints pass the transfer's minimum, which refused the 2 prints of the first test.
            var payment = await OrderToPaymentAsync(12);
            await TestApp.Do("Transfer to a bank card");
            var transfer = await TestApp.WaitForPage<ManualBankCardTransferPage, ManualBankCardTransferViewModel>();
            await TestApp.WaitFor(() => !transfer.IsBusy, "card details");
            var orderId = payment.CurrentOrderId.Value;

            // 119 = 54 for 12 prints + 55 delivery + 10 packing, with no fee; the purpose is the
            // prefix and the order id.
            Assert.Equal(new object[] { "5168 7420 1234 5678", "RENRADOR LLC", 119d, $"renrador-{orderId}" },
                new object[] { transfer.CardNumber, transfer.CardHolder, transfer.TotalCost, transfer.PaymentPurpose });
            // The copy buttons beside the card number, the reference and the amount.
            await TestApp.Do(transfer.CardNumber, transfer.PaymentPurpose, Money(119));
            // The card number is copied without its spaces, and each of the three copies shows a
            // "Copied" toast.
            Assert.Equal(new[] { "[clipboard] 5168742012345678", $"[clipboard] renrador-{orderId}", "[clipboard] 119" }, Lines(_console).Where(l => l.StartsWith("[clipboard]")));
            Assert.Equal(3, Lines(TestApp.Dialogs).Count(l => l == "[toast] Copied"));

            // Next opens the payment reference form with the payer's name already filled in from
            // the upload's details.
            await TestApp.Do("Next");
            var reference = await TestApp.WaitForPage<ManualBankCardTransferPaymentRefPage, ManualBankCardTransferPaymentRefViewModel>();
            Assert.Equal("Shevchenko Olena ", reference.Data.PayerName);
            // Confirming without a time is refused with an alert and stays on the form.
            await TestApp.Do("Confirm payment");
            await Shown("[alert] Please enter the time of the payment.");
            await TestApp.Do("type Time of payment=14:30", "Confirm payment");

            await TestApp.WaitForPage<OrderCompletedPage, OrderCompletedViewModel>();
            Assert.Contains("[alert] Thank you! We will check your payment and email you once it is confirmed.", TestApp.Dialogs.ToString());
            // The sent reference puts the order in PaymentValidation and clears the pending
            // payment.
            Assert.Equal(OrderPreviewResultViewModelStatus.PaymentValidation, await StatusAsync(orderId));
            Assert.Null(Settings.PaymentState);
        }

        [Fact]
        public async Task OperatorPayment_ShowsCostsAndChannel_AndOkCompletesTheOrder()
        {
            var payment = await OrderToPaymentAsync(12);
            await TestApp.Do("Pay through the operator");
            var operatorPayment = await TestApp.WaitForPage<OperatorPaymentPage, OperatorPaymentViewModel>();

            // Total, delivery and packing come as formatted money; the channel is the one given at
            // upload in ReviewToPaymentAsync.
            Assert.Equal(new object[] { Money(119), Money(55), Money(10), UpdateUserViewModelPreferedCommunicationChannel.Viber },
                new object[] { operatorPayment.TotalCost, operatorPayment.ShippingCost, operatorPayment.PackingCost, operatorPayment.PreferedCommunicationChannel });
            await TestApp.Do("OK");
            await TestApp.WaitForPage<OrderCompletedPage, OrderCompletedViewModel>();
        }

        [Fact]
        public async Task MobileAccount_SendsTheSmsWithTheAmountWithoutTheFee_ThenAsksWhetherPaid()
        {
            var payment = await OrderToPaymentAsync(12);
            // "true" accepts paying from the mobile account, "false" answers No to whether the
            // order has been paid.
            TestApp.Answer("true", "false");
            await TestApp.Do("Mobile account");
            await Shown("[confirm] Have you paid for the order? -> No");

            Assert.Contains("[confirm] Pay from your Kyivstar mobile account? -> Yes", TestApp.Dialogs.ToString());
            Assert.Contains("[alert] The app will now prepare a payment SMS. Please send it without changes.", TestApp.Dialogs.ToString());
            // The SMS asks for 119, the order without the 5% fee of 5,95 shown on the list (3,70
            // on the 74 of the first test).
            Assert.Contains("[sms] to +380670000000: Pay 119 UAH to Renrador", _console.ToString());
            Assert.IsType<PaymentMethodSelectorPage>(TestApp.Top);
            // Not confirmed as paid, the payment stays pending in the settings for this order and
            // the mobile method.
            Assert.Equal((payment.CurrentOrderId.Value, 6), (Settings.PaymentState.OrderResult.OrderId, Settings.PaymentState.PaymentTypeId));
        }

        [Fact]
        public async Task PendingPayment_HeldOverTransferIsOfferedOnTheCategoryScreen_AndResumesItsModule()
        {
            var payment = await OrderToPaymentAsync(12);
            var categories = await HoldOverTransferAsync();
            var orderId = payment.CurrentOrderId.Value;
            Assert.Contains("[toast] You can confirm the payment later from the catalogue screen.", TestApp.Dialogs.ToString());
            Assert.Equal(OrderPreviewResultViewModelStatus.WaitingForPayment, await StatusAsync(orderId));
            // The category screen offers the pending payment and shows its bottom toolbar for it.
            Assert.True(categories.HasNotApprovedPayment && categories.NeedToShowBottomToolbar);

            // Confirm payment on the category screen reopens the transfer page for the same order,
            // as its purpose shows.
            await TestApp.Do("Confirm payment");
            var transfer = await TestApp.WaitForPage<ManualBankCardTransferPage, ManualBankCardTransferViewModel>();
            await TestApp.WaitFor(() => !transfer.IsBusy, "card details");
            Assert.Equal($"renrador-{orderId}", transfer.PaymentPurpose);
            // The image button is tapped by its file name; it asks whether to cancel the order,
            // and the log check below shows Yes.
            await TestApp.Do("ic_do_not_disturb.png");

            await TestApp.WaitFor(() => TestApp.Top is CategorySelectorPage && !categories.IsBusy, "category screen");
            Assert.Contains("[confirm] Do you really want to cancel the order? -> Yes", TestApp.Dialogs.ToString());
            Assert.Equal(OrderPreviewResultViewModelStatus.Canceled, await StatusAsync(orderId));
            // Cancelling ends the pending payment, so the category screen no longer offers it.
            Assert.False(categories.HasNotApprovedPayment);
        }

        [Fact]
        public async Task PendingPayment_ResumedAfterTheOperatorCancelledTheOrder_FailsAndStaysOfferedForAnHour()
        {
            var payment = await OrderToPaymentAsync(12);
            var categories = await HoldOverTransferAsync();
            var orderId = payment.CurrentOrderId.Value;
            // The operator cancels while the payment is pending in the app.
            await CancelByOperatorAsync(orderId);

            await TestApp.Do("Confirm payment");
            var transfer = await TestApp.WaitForPage<ManualBankCardTransferPage, ManualBankCardTransferViewModel>();
            await TestApp.WaitFor(() => !transfer.IsBusy, "card details");
            await TestApp.Do("Pay later");

            await Shown("[alert] The payment failed because of an unexpected error. Please try again later.");
            Assert.Contains($"[alert] Order {orderId} was cancelled by the operator.", TestApp.Dialogs.ToString());
            await TestApp.WaitFor(() => !categories.IsBusy, "category screen");
            // After the failure the pending payment is kept with an expiry about an hour ahead;
            // the range allows a minute for the time the test takes.
            Assert.InRange(Settings.PaymentState.Expired, DateTime.Now.AddMinutes(59), DateTime.Now.AddHours(1));
            Assert.True(categories.HasNotApprovedPayment);
        }

        [Fact]
        public async Task OrderCompleted_ClearsThePaidItems_AsksForARatingUntilGiven_AndReturnsToTheFirstScreen()
        {
            // Two orders, the second in a later start of the app with the same settings.
            var data = TestApp.NewFolder();
            for (var order = 1; order <= 2; order++)
            {
                // Each pass starts the app again with the same data folder, so the second pass
                // sees the first's settings.
                var payment = await OrderToPaymentAsync(12, data);
                await TestApp.Do("Pay through the operator");
                await TestApp.WaitForPage<OperatorPaymentPage, OperatorPaymentViewModel>();
                await TestApp.Do("OK");
                await TestApp.WaitForPage<OrderCompletedPage, OrderCompletedViewModel>();
                // OK on the completed page returns to the categories.
                await TestApp.Do("OK");

                var categories = await TestApp.WaitForPage<CategorySelectorPage, CategorySelectorViewModel>();
                // The paid items are gone from the cart.
                Assert.False(categories.HasOrderItems);
                // The user rates the app when asked after the first order; nothing is asked after the second.
                Assert.Equal(order == 1, TestApp.Dialogs.ToString().Contains("[confirm] Do you like the app? Please rate it in the store. -> OK"));
            }

            // Only the rating answered after the first order opened the store page, so its line
            // appears once over both orders.
            Assert.Single(Lines(_console), l => l == "[store] review page opened");
        }

        /// <summary>
        /// Starts the app and orders `count` glossy 10x15 prints of one photo through the app's
        /// screens: category, product, photo, order review, Nova Poshta, address, upload; returns the
        /// payment method screen's view model once its list is shown.
        /// </summary>
        private static async Task<PaymentMethodSelectorViewModel> OrderToPaymentAsync(int count, string data = null)
        {
            // One 1800x1200 photo; `count` prints of it at 4,50, such as 54 for 12.
            var photos = TestApp.NewFolder();
            TestApp.Photo(photos, "photo.jpg", 1800, 1200);
            var list = await PhotoJobsTests.OpenPhotoListAsync(photos, "Photo printing", "10x15 - 4,50", data);
            await PhotoJobsTests.SelectAsync("photo.jpg");
            await TestApp.Do($"set Quantity={count}", "Add");
            // A priced list means the new item has been taken in.
            await TestApp.WaitFor(() => list.TotalPrice > 0, "photo checked");
            // The order has one photo, so one uploaded file ends the wait.
            return await ReviewToPaymentAsync(1);
        }

        /// <summary>
        /// From the photo list: the order review, Nova Poshta, Olena's address, the upload of that
        /// many files; returns the payment method screen's view model once its list is shown.
        /// </summary>
        private static async Task<PaymentMethodSelectorViewModel> ReviewToPaymentAsync(int files)
        {
            await TestApp.Do("Review order");
            // UploadAsync fills in the contact and delivery details on the review page and starts
            // the upload, returning its view model.
            var upload = await OrderJobsTests.UploadAsync(await TestApp.WaitForPage<OrderReviewPage, OrderReviewViewModel>(), "olena@example.com", "+380501234567", "Olena", "Shevchenko", "Viber");
            // Waits until the upload is idle and exactly `files` files are done.
            await TestApp.WaitFor(() => !upload.IsRunning && upload.FilesUploadedCount.UploadedFilesCount == files, "upload");
            await TestApp.Do("Next");

            var payment = await TestApp.WaitForPage<PaymentMethodSelectorPage, PaymentMethodSelectorViewModel>();
            // The list loads after the page appears, so tests wait for PaymentTypes before reading
            // or tapping it.
            await TestApp.WaitFor(() => payment.PaymentTypes != null, "payment types");
            return payment;
        }

        /// <summary>
        /// Taps the card method and waits until the in-app checkout page has loaded.
        /// </summary>
        private static async Task<WebBrowserViewModel> OpenLiqPayPageAsync()
        {
            await TestApp.Do("Bank card (LiqPay)");
            var web = await TestApp.WaitForPage<WebBrowserPage, WebBrowserViewModel>();
            await TestApp.WaitFor(() => !web.IsBusy, "checkout page loaded");
            return web;
        }

        /// <summary>
        /// Opens the bank card transfer, waits for its details and chooses Pay later, which leaves
        /// the payment pending and returns to the categories.
        /// </summary>
        private static async Task<CategorySelectorViewModel> HoldOverTransferAsync()
        {
            await TestApp.Do("Transfer to a bank card");
            var transfer = await TestApp.WaitForPage<ManualBankCardTransferPage, ManualBankCardTransferViewModel>();
            await TestApp.WaitFor(() => !transfer.IsBusy, "card details");
            await TestApp.Do("Pay later");
            return await TestApp.WaitForPage<CategorySelectorPage, CategorySelectorViewModel>();
        }

        /// <summary>
        /// Finds the single cart item for that order id (null before the order exists) and deletes
        /// its one uploaded file on the server, so the next payment tap finds the photo missing and
        /// uploads it again.
        /// </summary>
        private static async Task DeleteUploadedPhotoAsync(int? orderId)
        {
            var file = Mvx.Resolve<IOrderManager>().GetOrderItems(orderId).Single().Files.Single();
            await Mvx.Resolve<IFileUploadManager>().DeleteAsync(file.CompositeId, CancellationToken.None);
        }

        /// <summary>
        /// The shop's operator cancels the order on the server.
        /// </summary>
        private static Task CancelByOperatorAsync(int orderId)
        {
            // Goes straight to the server client with the user id from the settings, so the app's
            // screens learn of the cancellation only on their next request.
            return Mvx.Resolve<IOrdersSwaggerClient>().UpdateOrderStatusPutAsync(new UpdateOrderStatusViewModel
            {
                OrderId = orderId,
                OrderStatus = UpdateOrderStatusViewModelOrderStatus.Canceled,
                UserId = Settings.UserId
            });
        }

        /// <summary>
        /// Reads the status the server holds for the order, not what the app's screens show.
        /// </summary>
        private static async Task<OrderPreviewResultViewModelStatus> StatusAsync(int orderId)
        {
            return (await Mvx.Resolve<IOrdersSwaggerClient>().ByOrderIdByUserIdGetAsync(orderId, Settings.UserId)).Status;
        }

        /// <summary>
        /// Resolved at each use rather than kept, so after a restart it reads the settings the new
        /// start registered.
        /// </summary>
        private static IAppSettings Settings => Mvx.Resolve<IAppSettings>();

        /// <summary>
        /// Splits the collected text into lines for checks on whole lines.
        /// </summary>
        private static string[] Lines(StringWriter output) => output.ToString().Split(Environment.NewLine);

        /// <summary>
        /// Uses the app's own formatting, so expected texts match the amounts as the screens show
        /// them.
        /// </summary>
        private static string Money(double amount) => amount.FormatCurrency("UAH");

        /// <summary>
        /// Waits until a logged dialog line contains the text; a line holds the dialog kind, its
        /// text and the answer, as in "[confirm] ... -&gt; Cancel".
        /// </summary>
        private static Task Shown(string line) => TestApp.WaitFor(() => TestApp.Dialogs.ToString().Contains(line), line);
    }
}
