/*
 * Drives the catalogue screens end to end against a running shop server, using TestApp helpers
 * that start the app, tap texts and wait for pages and conditions. Each test first calls
 * StartAsync. It clears CategorySelectorViewModel.Loaded, starts the app through TestApp or
 * through StartAtAsync against another server, then waits until the category page has the first
 * country's categories. The _dialogs writer holds the alert and confirm transcript of whichever
 * start ran last, so dialog checks read it only after a start. Tests that redirect Console.Out or
 * run their own server put these back in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using MvvmCross.Platform;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Renrador.Host;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Pages;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using Renrador.Mobile.Core.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace Renrador.Mobile.Core.Tests
{
    /// <summary>
    /// Issue 7: the catalogue as the user goes through it, from the app's start to a product's
    /// details.
    /// </summary>
    public class CatalogueJobsTests
    {
        /// <summary>
        /// Dialog transcript of the latest start: TestApp.Dialogs after a default start, or the
        /// fresh writer that StartAtAsync gives to UserDialogs.Output.
        /// </summary>
        private StringWriter _dialogs;

        [Fact]
        public async Task J1_Start_ShowsTheMenuAndTheCategories_LoadingTheServersVersionHostCountriesAndTheCountrysLists()
        {
            var categories = await StartAsync();
            var data = Mvx.Resolve<IServerDataHolder>();
            var root = (MasterDetailPage)Application.Current.MainPage;

            // The main page is the root master-detail page with the side menu as its Master, and
            // the category names come in the seeded order for the first delivery country, UA.
            Assert.IsType<RootPage>(root);
            Assert.IsType<MasterPage>(root.Master);
            Assert.Equal(new[] { "Photo printing", "Souvenirs", "Magnets", "Interior decoration" }, categories.Categories.Select(c => c.Name));
            Assert.Equal("UA", categories.SelectedDeliveryCountry.Code);

            // The data holder answers for the server TestApp started: the version passed the
            // check, the settings point at that server, and the delivery, payment and product
            // lists are those loaded for UA.
            Assert.True((await data.GetVersionInfoAsync()).IsSupported);
            Assert.Equal(TestApp.Server, Mvx.Resolve<IAppSettings>().BackendApiUrl);
            Assert.Equal(new[] { "UA", "GB" }, (await data.GetDeliveryCountriesAsync()).Select(c => c.Code));
            Assert.Equal(9, (await data.GetProductsAsync()).Count);
            Assert.Equal(new[] { "Nova Poshta", "Ukrposhta", "Pickup in the studio" }, (await data.GetDeliveryTypesAsync()).Select(d => d.Name));
            Assert.Equal(6, (await data.GetPaymentTypesAsync()).Count);
        }

        [Fact]
        public async Task J1_Start_ClosesTheApp_WhenTheVersionIsNotSupported_OrTheApiIsNotFound()
        {
            // The headless platform's OpenUriAction writes "[open-uri] ..." to Console.Out, so the
            // console is swapped for a writer and restored in finally.
            var output = Console.Out;
            var console = new StringWriter();
            Console.SetOut(console);
            // A separate server on a free port (port 0) answers only the version endpoint, with
            // IsSupported false and a store URL; the region and lang route segments match any
            // values.
            var server = WebApplication.Create(new[] { "--urls", "http://127.0.0.1:0" });
            server.MapGet("/cache/{region}/{lang}/api/v1.6/version/data.json", () => Results.Text(JsonConvert.SerializeObject(
                new VersionInfoViewModel { IsSupported = false, AndroidGooglePlayUrl = "https://play.example/renrador" }), "application/json"));
            await server.StartAsync();
            try
            {
                // Returns once AppManager.Closed fires, or throws TimeoutException after 15
                // seconds, so a start that never closes fails the test.
                await StartAndWaitForCloseAsync(server.Urls.First());
                Assert.Contains("[alert] This version of the app is out of date. Please update it.", _dialogs.ToString());
                // The store URL of the version answer is opened through the platform, which is why
                // it shows up in the captured console.
                Assert.Contains("[open-uri] https://play.example/renrador", console.ToString());

                // A URL at which the shop's API is not found: the version's 404 counts as no
                // connection.
                await StartAndWaitForCloseAsync(TestApp.Server + "/nothing");
                // The second start replaced _dialogs with a new writer, so this checks only the
                // second start's transcript.
                Assert.Contains("[alert] Cannot reach the server. Please check your Internet connection and try again.", _dialogs.ToString());
            }
            finally
            {
                Console.SetOut(output);
                await server.StopAsync();
            }
        }

        [Fact]
        public async Task J2_LosingTheInternet_ShowsTheOfflineOverlay_UntilItIsBack()
        {
            await StartAsync();
            try
            {
                // The "offline" and "online" commands switch connectivity; online is restored in
                // finally so later tests do not start offline.
                await TestApp.Do("offline");
                // The offline overlay is the loading indicator, read from the static LoadingText;
                // after going back online it is null again.
                Assert.Equal("No Internet connection. Waiting for it...", Acr.UserDialogs.UserDialogs.LoadingText);
            }
            finally
            {
                await TestApp.Do("online");
            }

            Assert.Null(Acr.UserDialogs.UserDialogs.LoadingText);
        }

        [Fact]
        public async Task J4_ChangingTheCountry_AsksBeforeClearingTheCart_ReloadsTheCategories_OrTellsThereAreNone()
        {
            // Copies the default seed and adds a third country, PL, with no delivery or payment
            // types, writes it to a new folder and starts a separate shop server with it.
            var seed = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            ((JArray)seed["countries"]).Add(JObject.FromObject(new { country = new { id = 3, code = "PL", nameInNativeLanguage = "Polska" }, currency = "PLN", deliveryTypes = new object[0], paymentTypes = new object[0] }));
            var seedFile = Path.Combine(TestApp.NewFolder(), "seed.json");
            File.WriteAllText(seedFile, seed.ToString());
            var server = Renrador.ShopServer.ShopServer.Create(new[] { "--urls", "http://127.0.0.1:0", "--seed", seedFile });
            await server.StartAsync();
            try
            {
                var categories = await StartAsync(server.Urls.First());
                Assert.Equal(new[] { "UA", "GB", "PL" }, categories.DeliveryCountries.Select(c => c.Code));
                // With an item in the cart, changing the country asks for confirmation before
                // clearing it.
                var orders = Mvx.Resolve<IOrderManager>();
                orders.AddOrderItem(new OrderItemModel { Product = (await Mvx.Resolve<IServerDataHolder>().GetProductsAsync()).First(), Count = 1 });

                // The queued "false" declines the first confirm, so the country stays UA and the
                // cart keeps its item; the second pick, with no answer queued, goes ahead.
                TestApp.Answer("false");
                await TestApp.Do("pick =United Kingdom");
                Assert.Equal("UA", categories.SelectedDeliveryCountry.Code);
                Assert.True(orders.AnyOrderItems());

                await TestApp.Do("pick =United Kingdom");
                // The categories reload after the pick returns, so the test polls until IsBusy is
                // off and the three GB categories are in.
                await TestApp.WaitFor(() => !categories.IsBusy && categories.Categories.Count == 3, "the categories of GB");
                Assert.False(orders.AnyOrderItems());
                Assert.Equal(new[] { "Photo printing", "Souvenirs", "Magnets" }, categories.Categories.Select(c => c.Name));
                // Splitting on the confirm text and subtracting one counts how often it was shown:
                // a transcript holding it twice splits into three pieces, giving 2, one per pick.
                Assert.Equal(2, _dialogs.ToString().Split("[confirm] Changing the country will clear your order. Continue?").Length - 1);

                await TestApp.Do("pick =Polska");
                // The alert for a country without delivery comes after the pick returns, so the
                // test waits for it before checking that no categories are listed.
                await TestApp.WaitFor(() => _dialogs.ToString().Contains("[alert] Sorry, we do not deliver to Polska yet."), "the alert");
                Assert.Empty(categories.Categories);
            }
            finally
            {
                await server.StopAsync();
            }
        }

        [Fact]
        public async Task J5_TappingACategory_OpensItsPrintTypes_OrItsPrices()
        {
            var categories = await StartAsync();

            // Interior decoration opens the print type selector and Magnets the prices directly;
            // "back" returns to the category list between the taps.
            await TestApp.Do("Interior decoration");
            await TestApp.WaitForPage<PrintTypeSelectorPage, PrintTypeSelectorViewModel>();
            await TestApp.Do("back", "Magnets");
            var prices = await TestApp.WaitForPage<PriceSelectorPage, PriceSelectorViewModel>();
            // CategoryPrices stays null until the prices have loaded, so it is awaited before
            // being read.
            await TestApp.WaitFor(() => prices.CategoryPrices != null, "the prices");

            Assert.Equal(new[] { "Magnet 10x15" }, prices.CategoryPrices.Select(p => p.Instance.Name));
        }

        [Fact]
        public async Task J6_PrintTypes_AreTheDistinctOnesOfTheCategory_AndATapOpensTheirPrices()
        {
            var categories = await StartAsync();

            await TestApp.Do("Souvenirs");
            var printTypes = await TestApp.WaitForPage<PrintTypeSelectorPage, PrintTypeSelectorViewModel>();
            await TestApp.WaitFor(() => printTypes.SubCategories != null, "the print types");
            // The print type page takes the category's name as its title, and the prices page
            // below takes the print type's name.
            Assert.Equal("Souvenirs", TestApp.Top.Title);
            // The mug and the phone case are both printed by sublimation.
            Assert.Equal(new[] { "Sublimation" }, printTypes.SubCategories.Select(p => p.Name));

            await TestApp.Do("Sublimation");
            var prices = await TestApp.WaitForPage<PriceSelectorPage, PriceSelectorViewModel>();
            await TestApp.WaitFor(() => prices.CategoryPrices != null, "the prices");
            Assert.Equal("Sublimation", TestApp.Top.Title);
            Assert.Equal(new[] { "Mug", "Phone case" }, prices.CategoryPrices.Select(p => p.Instance.Name));
        }

        [Fact]
        public async Task J7_Prices_ListTheCategorysProductsInTheCountrysCurrency()
        {
            await StartAsync();

            await TestApp.Do("Photo printing");
            var prices = await TestApp.WaitForPage<PriceSelectorPage, PriceSelectorViewModel>();
            await TestApp.WaitFor(() => prices.CategoryPrices != null, "the prices");

            // Only texts starting with "- " are price rows; amounts use the UA format, with a
            // decimal comma and the "грн." suffix.
            Assert.Equal(new[] { "- 10x15 - 4,50 грн.", "- 10x15 - 5,00 грн.", "- 20x30 - 18,00 грн.", "- Mini prints 5x7.5, set of 4 - 12,00 грн." },
                PagePrinter.Texts(TestApp.Top).Where(t => t.StartsWith("- ")));
        }

        [Fact]
        public async Task UnknownCategory_FallsBackToTheWebPricesPage_WithTheCountryAndLanguage()
        {
            var categories = await StartAsync();

            // Categories of the app's built-in list (shown until a catalogue has arrived) that
            // this shop does not sell: one with print types, one without.
            categories.SelectedItemExecuteCommand.Execute(new ItemTappedEventArgs(null, new CategoryViewModel { Id = 4, IsNeedPrintTypeSelector = true }));
            Assert.Equal(TestApp.Server + "/ua/en/prices/4", (await TestApp.WaitForPage<WebBrowserPage, WebBrowserViewModel>()).Url);
            await TestApp.Do("back");
            categories.SelectedItemExecuteCommand.Execute(new ItemTappedEventArgs(null, new CategoryViewModel { Id = 5 }));
            Assert.Equal(TestApp.Server + "/ua/en/prices/5/printtypes/", (await TestApp.WaitForPage<WebBrowserPage, WebBrowserViewModel>()).Url);
            await TestApp.Do("back");
            // After both backs the category page is on top again.
            Assert.IsType<CategorySelectorPage>(TestApp.Top);
        }

        [Fact]
        public async Task J8_ProductInfo_ShowsTheProduct_SharesItsLink_AndGoesOnToThePhotos()
        {
            await StartAsync();
            // Taps the category, then the 10x15 price row at 4,50, opening that product's info
            // page.
            await TestApp.Do("Photo printing", "10x15 - 4,50");
            var info = await TestApp.WaitForPage<ProductInfoPage, ProductInfoViewModel>();
            await TestApp.WaitFor(() => !info.IsBusy, "the product");
            // Image paths come back as absolute URLs on the shop server.
            Assert.Equal(new[] { TestApp.Server + "/images/photo-10x15-1.png", TestApp.Server + "/images/photo-10x15-2.png" }, info.ImageUrls);
            // Joining the page texts with newlines lets each check match consecutive lines; the
            // five-space indent marks the nested entries.
            var texts = string.Join("\n", PagePrinter.Texts(TestApp.Top));
            Assert.Contains("Glossy 10x15 (Photo printing)\n4,50 грн.\nItem code: 101\nPhoto print 10x15 cm", texts);
            // This product is not a set, so its title has no "(set of" part.
            Assert.DoesNotContain("(set of", texts);
            Assert.Contains("     - White border\n     - Manual quality improvement", texts);
            Assert.Contains("     - Discount from 100 prints (-0,50 грн.)\n     - Share with friends (-0,30 грн.)", texts);
            Assert.Contains("Nova Poshta, Ukrposhta, Pickup in the studio. Delivery from 0,00 грн.", texts);

            var output = Console.Out;
            var console = new StringWriter();
            Console.SetOut(console);
            try
            {
                // Share writes to the console; the check expects the product's link,
                // /ua/en/prices/1/printtypes/1/products/101, after a " | " and at the end of a
                // line.
                await TestApp.Do("Share");
            }
            finally
            {
                Console.SetOut(output);
            }

            Assert.Contains($" | {TestApp.Server}/ua/en/prices/1/printtypes/1/products/101{Environment.NewLine}", console.ToString());
            // Tapping OK goes on to the photo list.
            await TestApp.Do("OK");
            await TestApp.WaitForPage<PhotoListPage, PhotoListViewModel>();
        }

        /// <summary>
        /// Starts the app as the host does and waits for the first country's categories.
        /// </summary>
        private async Task<CategorySelectorViewModel> StartAsync(string server = null)
        {
            // Loaded is static, so it is cleared before each start; a true left over from an
            // earlier test would end the wait too early.
            CategorySelectorViewModel.Loaded = false;
            if (server == null)
            {
                await TestApp.StartAsync();
                _dialogs = TestApp.Dialogs;
            }
            else
            {
                // Another server needs a full start through the host with a new AppManager.
                await StartAtAsync(server, new AppManager());
            }

            var categories = await TestApp.WaitForPage<CategorySelectorPage, CategorySelectorViewModel>();
            var settings = Mvx.Resolve<IAppSettings>();
            // Loaded, the settings' categories and IsBusy being off together mean the first
            // country's categories are shown.
            await TestApp.WaitFor(() => CategorySelectorViewModel.Loaded && settings.Categories != null && !categories.IsBusy, "the country's categories");
            return categories;
        }

        private async Task StartAndWaitForCloseAsync(string server)
        {
            // Closed is subscribed before the start so a close during the start is not missed, and
            // TrySetResult lets it fire more than once.
            var appManager = new AppManager();
            var closed = new TaskCompletionSource<bool>();
            appManager.Closed += () => closed.TrySetResult(true);
            // Run apart from the test: after CloseApp (which ends the phone's process) the start's
            // view models wait for data that never comes.
            await Task.Run(() => StartAtAsync(server, appManager));
            // The close may come after the start's task completes; WaitAsync throws
            // TimeoutException after 15 seconds.
            await closed.Task.WaitAsync(TimeSpan.FromSeconds(15));
        }

        private Task StartAtAsync(string server, AppManager appManager)
        {
            // Resetting the container lets the new start register its own services; the dialog
            // output and queued answers are renewed so transcripts of different starts do not mix.
            Mvx.Reset();
            Acr.UserDialogs.UserDialogs.Output = _dialogs = new StringWriter();
            Acr.UserDialogs.UserDialogs.Answers.Clear();
            // Each start gets two new folders and a page callback that does nothing.
            return Renrador.Host.Program.StartAsync(server, TestApp.NewFolder(), TestApp.NewFolder(), appManager, page => { });
        }
    }
}
