/*
 * End-to-end tests of the ordering path: review, delivery type, address, file upload and a restart
 * during an upload. Each test drives one in-process app through TestApp commands, which tap, type
 * or switch by visible label. The tests then read the view models that TestApp.WaitForPage
 * returns. ReviewAsync builds the same three-photo cart for most tests, and AddressAsync and
 * UploadAsync carry it on screen by screen. ShortfallAsync checks from outside the screens which
 * uploaded file ids the server still lacks. Network state, the dialog writer and the start flag
 * are static, so each test resets or restores them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Renrador.Host;
using Renrador.Mobile.Core.CustomControls;
using Renrador.Mobile.Core.Pages;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using Renrador.Mobile.Core.ViewModels;
using Renrador.Mobile.Core.ViewModels.Interfaces;
using Xamarin.Forms;
using Xunit;

namespace Renrador.Mobile.Core.Tests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so the constructor and Dispose run around each
    /// test and clear static state that would otherwise outlive it.
    /// </summary>
    public class OrderJobsTests : System.IDisposable
    {
        public OrderJobsTests()
        {
            // Each test is a fresh phone: no app of an earlier test still listens to its network.
            typeof(Xamarin.Essentials.Connectivity).GetField(nameof(Xamarin.Essentials.Connectivity.ConnectivityChanged), BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>
        /// The app's static start flag is left as a new process has it.
        /// </summary>
        public void Dispose() => CategorySelectorViewModel.Loaded = false;

        [Fact]
        public async Task J12_OrderReview_GroupsByProductWithCosts_EditOpensThePhotosInEditMode_AnEmptiedCartCloses()
        {
            // ReviewAsync fills a new photo folder with three photos, puts them in the cart and
            // returns the review screen's view model.
            var review = await ReviewAsync(TestApp.NewFolder());

            // Product 101 holds the two 10x15 prints at 4.50 each, so 2 × 4.50 = 9. Product 201
            // holds the one magnet at 70, and 9 + 70 gives the 79 total checked next.
            Assert.Equal(new[] { "101: 2 = 9", "201: 1 = 70" }, review.Items.Select(g => $"{g.Product.Id}: {g.OrderItems.Count} = {g.GroupCost}"));
            Assert.Equal(79, review.TotalPrice);
            // Only the magnet group has an option, the matte finish switched on in ReviewAsync.
            Assert.Equal(new[] { false, true }, review.Items.Select(g => g.WithOption));

            // The groups are copied first because emptying a group removes it from review.Items
            // while the loop is still running.
            foreach (var group in review.Items.ToList())
            {
                // Tapping a group's product name opens its photos in edit mode, and the checks
                // below expect them all checked.
                await TestApp.Do(group.Product.Name);
                var photoList = await TestApp.WaitForPage<PhotoListPage, PhotoListViewModel>();
                await TestApp.WaitFor(() => !photoList.IsBusy && photoList.CheckablePhotoList.Any(), "photos of the group");
                // Null cells and images without a file are skipped, so only real photos are
                // counted against the group's items.
                var photos = photoList.CheckablePhotoList.SelectMany(r => r.Images).Where(i => i?.FileInfo != null).ToList();
                Assert.Equal(group.OrderItems.Count, photos.Count);
                Assert.All(photos, p => Assert.True(p.IsChecked));

                // The last photo of the product closes the list; the review shows what is left.
                foreach (var photo in photos)
                {
                    // Tapping a checked photo unchecks it, which takes its item out of the order.
                    await TestApp.Do(photo.FileInfo.FileName);
                }

                // The wait compares binding contexts, because the page object on top may not
                // change in a way the test can see.
                await TestApp.WaitFor(() => TestApp.Top.BindingContext != photoList, "the edited list closed");
                // After the first group the review is back on top. After the last group the review
                // has closed as well, so the checks run only when it is showing.
                if (TestApp.Top is OrderReviewPage)
                {
                    // The review keeps the same view model instance and refreshes it instead of
                    // building a new one.
                    Assert.Same(review, TestApp.Top.BindingContext);
                    Assert.Equal(new[] { 201 }, review.Items.Select(g => g.Product.Id));
                    Assert.Equal(70, review.TotalPrice);
                }
            }

            // The emptied review closed too: the magnet's list it was opened from shows again.
            var magnets = await TestApp.WaitForPage<PhotoListPage, PhotoListViewModel>();
            Assert.DoesNotContain(TestApp.Top.Navigation.NavigationStack, p => p is OrderReviewPage);
            // Nothing is left in the order manager once every photo is unchecked.
            Assert.Empty(Mvx.Resolve<IOrderManager>().GetOrderItems());
            Assert.Equal(0, magnets.TotalPrice);
        }

        [Fact]
        public async Task J13_DeliveryMethod_TypesEverySupplierTakes_WithWeightsPriceEtaAndCost_DescriptionAlert_TapGoesToTheAddress()
        {
            await ReviewAsync(TestApp.NewFolder());
            await TestApp.Do("Next");
            // TestApp.WaitForPage returns the view model bound to the page once that page is on
            // top.
            var delivery = await TestApp.WaitForPage<DeliveryMethodSelectorPage, DeliveryMethodSelectorViewModel>();
            await TestApp.WaitFor(() => delivery.DeliveryTypes != null && !delivery.IsBusy, "delivery types");

            // Ukrposhta does not take the magnet supplier's parcels.
            Assert.Equal("Україна", delivery.Country);
            // Only two delivery types are offered, listed in this order.
            Assert.Equal(new[] { "Nova Poshta", "Pickup in the studio" }, delivery.DeliveryTypes.Select(d => d.DeliveryTypeViewModel.Name));
            var novaPoshta = delivery.DeliveryTypes[0];
            // There is one weight entry per supplier: supplier 1 for the prints and supplier 2 for
            // the magnet. Rounding to six places keeps floating-point error out of the comparison.
            Assert.Equal(new[] { 1, 2 }, novaPoshta.Weights.Select(w => w.SupplierId));
            Assert.Equal(new[] { 0.008, 0.04 }, novaPoshta.Weights.Select(w => System.Math.Round(w.Weight, 6)));
            Assert.Equal(72, novaPoshta.SupplierETA);
            // OrderCost carries the cart's 79.
            Assert.Equal(79, novaPoshta.OrderCost);
            // PagePrinter flattens the page into text lines, and each delivery row becomes one
            // line of its labels joined by " | ".
            var texts = PagePrinter.Texts(TestApp.Top).ToList();
            Assert.Contains("- Nova Poshta | 1-2 days | Pay now: 130,00 грн. | Nothing to pay on delivery | Delivery in about 3 days", texts);
            Assert.Contains("- Pickup in the studio | Kyiv | Pay on delivery: 0,00 грн. | Delivery in about 3 days", texts);

            // This button raises an alert with the general note, then each type's name followed by
            // its description line.
            await TestApp.Do("Delivery and payment");
            var nl = System.Environment.NewLine;
            // The expected text is built with Environment.NewLine so it matches the dialog log on
            // any platform.
            Assert.Contains($"[alert] We will email you a tracking number once your parcel is sent.{nl}{nl}Nova Poshta{nl}Delivery to a Nova Poshta branch{nl}{nl}Pickup in the studio{nl}", TestApp.Dialogs.ToString());

            await TestApp.Do("Nova Poshta");
            var address = await TestApp.WaitForPage<DeliveryAddressPage, ViewModels.DeliveryAddressViewModel>();
            // The address screen gets the 130 that the row showed as paid now.
            Assert.Equal(130, address.TotalDeliveryCost);
        }

        [Fact]
        public async Task J14_DeliveryAddress_CostsShown_EachFieldChecked_AgreementNeeded_UserSaved_PrefilledNextTime()
        {
            var review = await ReviewAsync(TestApp.NewFolder());
            var address = await AddressAsync(review, "Pickup in the studio");

            // The studio pickup is free; the suppliers' packing (5 a parcel) is charged apart.
            await TestApp.WaitFor(() => TestApp.Dialogs.ToString().Contains("[alert] A packing cost of 10,00 грн. has been added to your order."), "packing alert");
            // The pickup costs nothing, and packing at 5 a parcel for two suppliers is 10. So the
            // delivery total is 10, and the order total is 79 + 10 = 89.
            Assert.Equal(new[] { 10.0, 10, 89 }, new[] { address.TotalDeliveryCost, address.PackingCostApart, address.TotalCost });
            Assert.Contains("Total: 89,00 грн.", PagePrinter.Texts(TestApp.Top));

            // Each step fixes the field named by the previous message and presses Next. The form
            // reports one problem per Next, in this order, so reordering the rows breaks the test.
            var steps = new (string Enter, string Message)[]
            {
                (null, "Please enter your email."),
                ("type Email=ann", "Please enter a valid email address."),
                ("type Email=ann@example.com", "Please enter your phone number."),
                ("type Phone=12-3", "The phone number must have at least 6 digits."),
                ("type Phone=+380 67 123 45 67", "Please enter your first name."),
                ("type First name=Ann", "Please enter your last name."),
                ("type Last name=Lee", "Please enter your city."),
                ("type City=Kyiv", "Please enter your postcode."),
                ("type Postcode=01001", "Please enter your address."),
                ("type Address=Ab", "The address must be at least 3 characters long."),
                ("type Address=Khreshchatyk 1", "Please choose how we should contact you."),
                ("pick How should we contact you=Telegram", "Please accept the terms of use to continue."),
            };
            foreach (var step in steps)
            {
                // The first row's null entry is filtered out, so that step presses Next on the
                // empty form.
                await TestApp.Do(new[] { step.Enter, "Next" }.Where(l => l != null).ToArray());
                // EndsWith checks only the newest alert, because earlier alerts stay in the dialog
                // log.
                await TestApp.WaitFor(() => TestApp.Dialogs.ToString().EndsWith("[alert] " + step.Message + System.Environment.NewLine), step.Message);
            }

            await TestApp.Do("switch I agree to the terms of use", "Next");
            var upload = await TestApp.WaitForPage<FilesUploadPage, FilesUploadViewModel>();

            // The server took the files of the user the address saved.
            await TestApp.WaitFor(() => !upload.IsRunning && upload.FilesUploadedCount.UploadedFilesCount == 3, "upload");
            // An empty shortfall means the server holds every composite id for the user now in the
            // settings.
            Assert.Empty(await ShortfallAsync(FileIds()));

            // Back to the delivery types and on again: the form is filled from the saved details.
            await TestApp.Do("back");
            // The first back returns to the same address view model, kept on the navigation stack.
            Assert.Same(address, TestApp.Top.BindingContext);
            await TestApp.Do("back");
            // The second back leaves the delivery types on top, so AddressAsync is given a null
            // review and skips its Next.
            var again = await AddressAsync(null, "Pickup in the studio");
            // A new view model proves the fields come from the saved details and not from a reused
            // object.
            Assert.NotSame(address, again);
            var saved = again.DeliveryAddressItem;
            // The contact channel and the agreement flag are restored along with the address
            // fields.
            Assert.Equal("ann@example.com|+380 67 123 45 67|Ann|Lee|Kyiv|01001|Khreshchatyk 1|Telegram|True",
                string.Join("|", saved.Email, saved.Phone, saved.FirstName, saved.LastName, saved.City, saved.ZipCode, saved.AddressLine1, saved.PreferedCommunicationChannel, again.IsUserAgreementApproved));
        }

        [Fact]
        public async Task J15_FileUpload_PausesOffline_ResumesInFastMode_RetriesAFailedFile_TheServerHasEveryFile()
        {
            var folder = TestApp.NewFolder();
            var upload = await UploadAsync(await ReviewAsync(folder));
            var progress = new List<double>();
            // Every Progress value is recorded. The list is locked because the upload's events
            // write to it while the test later reads it.
            upload.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(upload.Progress))
                {
                    lock (progress) progress.Add(upload.Progress);
                }
            };

            // The connection goes for a moment while the first photo is previewed: the run stops,
            // still to be finished.
            await TestApp.WaitFor(() => upload.Image != null, "preview");
            await TestApp.Do("offline");
            try
            {
                // The preview image clearing is the sign that the run has paused.
                await TestApp.WaitFor(() => upload.Image == null, "paused");
                // The short delay lets the stopping run settle before its state is checked.
                await Task.Delay(500);
                Assert.False(upload.IsRunning);
                Assert.Equal(0, upload.FilesUploadedCount.UploadedFilesCount);
                // The in-progress flag stays set while the run is unfinished, and a restart reads
                // this flag in J3.
                Assert.True(Mvx.Resolve<IAppSettings>().IsInUploadingProcess);

                // The magnet photo is gone until the user sees the failure and puts it back.
                var magnet = Path.Combine(folder, "magnet.jpg");
                // The bytes are kept in memory so the same file can be written back later.
                var magnetBytes = File.ReadAllBytes(magnet);
                File.Delete(magnet);
                // The dialog writer is swapped so that the moment the failure alert is logged, the
                // photo is restored. The later pass for failed files then finds it.
                Acr.UserDialogs.UserDialogs.Output = new DialogWatch(TestApp.Dialogs, line =>
                {
                    if (line.StartsWith("[alert] The upload failed"))
                    {
                        File.WriteAllBytes(magnet, magnetBytes);
                    }
                });
            }
            finally
            {
                // The finally block brings the network back even if an assert above fails, so the
                // rest of the test does not hang offline.
                await TestApp.Do("online");
            }

            // Back online the run starts again; fast mode skips the previews of the next photos.
            await TestApp.Do("switch Fast mode");
            Assert.True(upload.IsFastMode);
            await TestApp.WaitFor(() => !upload.IsRunning, "uploaded");

            // The missing photo failed its try and its retry (one alert); the pass for failed files
            // sent it.
            Assert.Equal(new[] { 3, 3 }, new[] { upload.FilesUploadedCount.UploadedFilesCount, upload.FilesUploadedCount.TotalFilesCount });
            // Only one failure alert is shown across the missing file's try and its retry.
            Assert.Single(Regex.Matches(TestApp.Dialogs.ToString(), "upload failed"));
            Assert.Contains("All photos are uploaded!", PagePrinter.Texts(TestApp.Top));
            // Assert.Subset requires each listed value to appear among the recorded progress
            // values; other values may appear too.
            Assert.Subset(new HashSet<double>(progress), new HashSet<double> { 0.01, 0.25, 0.5, 0.85, 1.0 });
            // The in-progress flag is cleared once the run has finished.
            Assert.False(Mvx.Resolve<IAppSettings>().IsInUploadingProcess);

            // The server has every file, the turned one under its own id.
            var tall = Mvx.Resolve<IOrderManager>().GetOrderItems().SelectMany(i => i.Files).Single(f => f.FileInfo.FileName == "tall.png");
            // The quarter turn gives the file a composite id that differs from its plain file id.
            Assert.NotEqual(tall.FileInfo.FileId, tall.CompositeId);
            Assert.Empty(await ShortfallAsync(FileIds()));

            await TestApp.Do("Next");
            await TestApp.WaitForPage<PaymentMethodSelectorPage, PaymentMethodSelectorViewModel>();
        }

        [Fact]
        public async Task J15_FileUpload_SendsTheOriginalOfAPrintThatAsksForIt_AndNotOfTheNextItem()
        {
            var folder = TestApp.NewFolder();
            // The big photo is 3600x2400 and the small one 1500x1000.
            TestApp.Photo(folder, "big.jpg", 3600, 2400);
            TestApp.Photo(folder, "small.jpg", 1500, 1000);
            await PhotoJobsTests.OpenPhotoListAsync(folder, "Photo printing", "20x30 - 18,00");
            await PhotoJobsTests.SelectAsync("big.jpg");
            await TestApp.Do("Add", "Add another item");
            var list = await PhotoJobsTests.OpenProductAsync("Photo printing", "10x15 - 4,50");
            await PhotoJobsTests.SelectAsync("small.jpg");
            await TestApp.Do("Add");
            // One 20x30 at 18.00 plus one 10x15 at 4.50 makes 22.5.
            await TestApp.WaitFor(() => list.TotalPrice == 22.5, "both prints");
            await TestApp.Do("Review order");
            var upload = await UploadAsync(await TestApp.WaitForPage<OrderReviewPage, OrderReviewViewModel>());
            await TestApp.WaitFor(() => !upload.IsRunning && upload.FilesUploadedCount.UploadedFilesCount == 2, "upload");

            // Files are keyed by name, and ToDictionary would throw if two files had the same
            // name.
            var files = Mvx.Resolve<IOrderManager>().GetOrderItems().SelectMany(i => i.Files).ToDictionary(f => f.FileInfo.FileName);
            // Of the three ids asked about, only small.jpg's plain file id is missing. So the
            // server has both ids of the big print but only the small print's composite id.
            Assert.Equal(new[] { files["small.jpg"].FileInfo.FileId }, await ShortfallAsync(files["big.jpg"].CompositeId, files["big.jpg"].FileInfo.FileId, files["small.jpg"].FileInfo.FileId));
        }

        [Fact]
        public async Task J3_AppStartedAgainDuringAnUpload_OffersToFinishTheOrder_AndShowsTheReview()
        {
            var folder = TestApp.NewFolder();
            // A separate data folder lets the restart below read the same saved app data.
            var data = TestApp.NewFolder();
            var upload = await UploadAsync(await ReviewAsync(folder, data));
            await TestApp.WaitFor(() => upload.Image != null, "preview");
            await TestApp.Do("offline");
            try
            {
                await TestApp.WaitFor(() => upload.Image == null, "paused");
                await Task.Delay(500);

                // The phone starts the app again on the same data; the user reads its question a
                // moment, by when the app has its saved cart back.
                var starting = TestApp.StartAsync(folder, data);
                // On the confirm line the writer holds the app's dialog call until the order
                // manager has items again, as a user reading the question would.
                Acr.UserDialogs.UserDialogs.Output = new DialogWatch(TestApp.Dialogs, line =>
                {
                    if (line.StartsWith("[confirm]"))
                    {
                        // SpinUntil gives up after 2000 ms without failing; the review asserts
                        // below then catch a cart that was not restored.
                        SpinWait.SpinUntil(() => Mvx.Resolve<IOrderManager>().AnyOrderItems(), 2000);
                    }
                });
                await starting;
                var review = await TestApp.WaitForPage<OrderReviewPage, OrderReviewViewModel>();

                // The text after "->" in the log is the answer given to the confirm.
                Assert.Contains("[confirm] Your last photo upload did not finish. Finish the order now? -> OK", TestApp.Dialogs.ToString());
                Assert.Equal(new[] { "101: 2", "201: 1" }, review.Items.Select(g => $"{g.Product.Id}: {g.OrderItems.Count}"));
                Assert.Equal(79, review.TotalPrice);
                // Choosing to finish the order clears the in-progress flag.
                Assert.False(Mvx.Resolve<IAppSettings>().IsInUploadingProcess);
            }
            finally
            {
                // Network access is set back to Internet directly, so later tests start online
                // whatever state the restarted app left.
                Xamarin.Essentials.Connectivity.SetNetworkAccess(Xamarin.Essentials.NetworkAccess.Internet);
            }
        }

        /// <summary>
        /// Nova Poshta, the address filled in for that person (Ann by default), Next: the upload screen.
        /// </summary>
        internal static async Task<FilesUploadViewModel> UploadAsync(OrderReviewViewModel review, string email = "ann@example.com", string phone = "+380 67 123 45 67",
            string firstName = "Ann", string lastName = "Lee", string channel = "Email")
        {
            // A non-null review makes AddressAsync press Next on the review first.
            var address = await AddressAsync(review, "Nova Poshta");
            // Each "type" command fills the field with that label; "pick" chooses from the
            // labelled picker.
            await TestApp.Do($"type Email={email}", $"type Phone={phone}", $"type First name={firstName}", $"type Last name={lastName}", "type City=Kyiv",
                "type Postcode=01001", "type Address=Khreshchatyk 1", $"pick How should we contact you={channel}");
            // The terms are agreed already when the details were saved before.
            if (!address.IsUserAgreementApproved)
            {
                await TestApp.Do("switch I agree to the terms of use");
            }

            await TestApp.Do("Next");
            // Next leads to the upload screen, whose view model is returned for the caller to
            // watch.
            return await TestApp.WaitForPage<FilesUploadPage, FilesUploadViewModel>();
        }

        /// <summary>
        /// Keeps the dialog lines and lets the test act on one as the user would while it shows.
        /// </summary>
        private class DialogWatch : StringWriter
        {
            /// <summary>
            /// The dialog log that every line is copied into, so asserts on the log keep working.
            /// </summary>
            private readonly TextWriter _dialogs;
            /// <summary>
            /// The callback that sees each line after it has been logged.
            /// </summary>
            private readonly System.Action<string> _seen;

            public DialogWatch(TextWriter dialogs, System.Action<string> seen)
            {
                _dialogs = dialogs;
                _seen = seen;
            }

            /// <summary>
            /// Only WriteLine(string) is forwarded. The callback runs on the writing thread, so the
            /// app's dialog call waits until the callback returns.
            /// </summary>
            public override void WriteLine(string value)
            {
                _dialogs.WriteLine(value);
                _seen(value);
            }
        }

        /// <summary>
        /// From the review (or the delivery types on screen) to the address screen of that delivery.
        /// </summary>
        internal static async Task<ViewModels.DeliveryAddressViewModel> AddressAsync(OrderReviewViewModel review, string delivery)
        {
            // A null review means the delivery types are already on top.
            if (review != null)
            {
                await TestApp.Do("Next");
            }

            var deliveries = await TestApp.WaitForPage<DeliveryMethodSelectorPage, DeliveryMethodSelectorViewModel>();
            // Tapping before the types load would find no row with that label.
            await TestApp.WaitFor(() => deliveries.DeliveryTypes != null && !deliveries.IsBusy, "delivery types");
            await TestApp.Do(delivery);
            return await TestApp.WaitForPage<DeliveryAddressPage, ViewModels.DeliveryAddressViewModel>();
        }

        /// <summary>
        /// The ids the order's files are uploaded under (their crop and turn included).
        /// </summary>
        internal static string[] FileIds() => Mvx.Resolve<IOrderManager>().GetOrderItems().SelectMany(i => i.Files).Select(f => f.CompositeId).ToArray();

        /// <summary>
        /// Two 10x15 prints (a wide JPEG and a tall PNG, turned a quarter on the crop screen) and a
        /// matte magnet from the other supplier, then Make order: the review.
        /// </summary>
        internal static async Task<OrderReviewViewModel> ReviewAsync(string folder, string data = null)
        {
            // The photos are a 1500x1000 JPEG, a 1200x1800 PNG and a 1200x800 JPEG. A null data
            // keeps the default data folder.
            TestApp.Photo(folder, "wide.jpg", 1500, 1000);
            PhotoJobsTests.Png(folder, "tall.png", 1200, 1800);
            TestApp.Photo(folder, "magnet.jpg", 1200, 800);
            var photoList = await PhotoJobsTests.OpenPhotoListAsync(folder, "Photo printing", "10x15 - 4,50", data);
            await PhotoJobsTests.SelectAsync("wide.jpg");
            await TestApp.Do("Add");
            await PhotoJobsTests.SelectAsync("tall.png");
            // Crop opens the crop screen, the rotation is set to 90, Crop applies it, and Add puts
            // the turned print in the cart.
            await TestApp.Do("Crop", "set Rotate=90", "Crop", "Add");
            // Two prints at 4.50 each make 9.
            await TestApp.WaitFor(() => photoList.TotalPrice == 9, "two prints");

            await TestApp.Do("Add another item");
            photoList = await PhotoJobsTests.OpenProductAsync("Magnets", "Magnet 10x15");
            await PhotoJobsTests.SelectAsync("magnet.jpg");
            // The answer is queued before the switch, for the choice that the Finish switch
            // raises.
            TestApp.Answer("Matte");
            await TestApp.Do("Extras", "switch Finish", "Add");
            // The magnet adds 70, so 9 + 70 = 79.
            await TestApp.WaitFor(() => photoList.TotalPrice == 79, "the magnet");

            await TestApp.Do("Review order");
            return await TestApp.WaitForPage<OrderReviewPage, OrderReviewViewModel>();
        }

        /// <summary>
        /// The files of these ids the server misses for the app's user, read back by posting a
        /// photo order of them through the app's order client (an order is made when none is missing).
        /// </summary>
        internal static async Task<List<string>> ShortfallAsync(params string[] fileIds)
        {
            // The order is minimal, with id 1 for country, delivery and payment, and product 101
            // from supplier 1 to hold the file ids.
            var order = new OrderViewModel
            {
                UserId = Mvx.Resolve<IAppSettings>().UserId,
                DeliveryCountryId = 1,
                DeliveryTypeId = 1,
                PaymentTypeId = 1,
                Details = new List<OrderDetailsViewModel>
                {
                    new OrderDetailsViewModel
                    {
                        ProductId = 101,
                        SupplierId = 1,
                        Count = 1,
                        UploadedFiles = fileIds.Select(id => new UploadedFileViewModel { FileId = id }).ToList()
                    }
                }
            };
            try
            {
                // A successful post means no file was missing, and it also places this order on
                // the server.
                await Mvx.Resolve<IOrdersSwaggerClient>().PostAsync(order);
                return new List<string>();
            }
            catch (SwaggerException<OrderExceptionResultViewModel> ex)
            {
                // Only this typed exception is read for missing ids; any other failure propagates
                // to the test.
                return ex.Result.ShortfallFileIds;
            }
        }
    }
}
