/*
 * Drives the side menu, starts with app links and the in-app web page end to end. StartAsync uses
 * TestApp's default start, or with a link resets the container and starts the host at that link,
 * then waits for the first screen and returns the root master-detail page. ConsoleOf captures what
 * the headless phone services write to the console during an action, which is how opened links,
 * mail and browser calls are checked. WebView finds a page's one WebView by walking its logical
 * children.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.Navigation;
using MvvmCross.Platform;
using Renrador.Host;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Pages;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.ViewModels;
using Renrador.Mobile.Core.ViewModels.Navigation;
using Xamarin.Forms;
using Xunit;

namespace Renrador.Mobile.Core.Tests
{
    /// <summary>
    /// Issue 11: the side menu, the app links the app is opened with and the in-app web pages.
    /// </summary>
    public class MenuAndLinksJobsTests
    {
        [Fact]
        public async Task J24_SideMenu_OrdersWithTheCartTotal_GoesBackToTheCatalogue_OpensPagesMailAndLinks()
        {
            var root = await StartAsync();
            var master = (MasterViewModel)root.Master.BindingContext;
            // The store links arrive later, so the test waits for them before opening the menu.
            await TestApp.WaitFor(() => master.IosAppStoreUrl != null, "the store links");
            await TestApp.Do("menu");
            // With an empty cart the menu has no order entries.
            Assert.DoesNotContain(PagePrinter.Texts(root.Master), t => t.StartsWith("Place order") || t.StartsWith("My order"));

            var settings = Mvx.Resolve<IAppSettings>();
            // Two items of the first product give the 9,00 total in the entry (2 × 4,50);
            // LastOrderId 42 is used by My order and by the support mail.
            Mvx.Resolve<IOrderManager>().AddOrderItem(new OrderItemModel { Product = (await Mvx.Resolve<IServerDataHolder>().GetProductsAsync()).First(), Count = 2 });
            settings.LastOrderId = 42;
            await TestApp.Do("back", "menu", "Place order (9,00 грн.)");
            await TestApp.WaitForPage<OrderReviewPage, OrderReviewViewModel>();
            // Opening a menu entry closes the menu.
            Assert.False(root.IsPresented);

            await TestApp.Do("menu", "Add another item");
            await TestApp.WaitForPage<CategorySelectorPage, CategorySelectorViewModel>();
            // Add another item asks first and keeps the order; once back in the catalogue the menu
            // no longer offers it.
            Assert.Contains("[confirm] Go back to the catalogue to add another item? Your order is kept.", TestApp.Dialogs.ToString());
            await TestApp.Do("menu");
            Assert.DoesNotContain("Add another item", PagePrinter.Texts(root.Master));

            await TestApp.Do("About us");
            Assert.Equal(TestApp.Server + "/ua/en/about", (await TestApp.WaitForPage<WebBrowserPage, WebBrowserViewModel>()).Url);
            await TestApp.Do("back", "menu", "Delivery and payment");
            Assert.Equal(TestApp.Server + "/ua/en/deliveries", (await TestApp.WaitForPage<WebBrowserPage, WebBrowserViewModel>()).Url);
            await TestApp.Do("back", "menu", "My order");
            // The order page URL ends with the last order id and the settings' UserId.
            Assert.Equal($"{TestApp.Server}/ua/en/orders/42/{settings.UserId}", (await TestApp.WaitForPage<WebBrowserPage, WebBrowserViewModel>()).Url);

            // All three taps run inside one capture, and the support mail's subject carries the
            // last order id, 42.
            var console = await ConsoleOf(() => TestApp.Do("menu", "Write to support", "menu", "fb.png", "menu", "ios.png"));
            Assert.Contains("[email] to support@photoshop-app.example: Renrador support request 42 | ", console);
            Assert.Contains("[open-uri] https://www.facebook.com/ExampleShop", console);
            Assert.Contains("[open-uri] https://apps.example/US/app/renrador", console);
        }

        [Fact]
        public async Task J25_ASavedAppLink_OpensItsScreen_AndAnUnknownOneItsWebPage()
        {
            var web = TestApp.Server + "/ua/en";

            // Each link restarts the app at its screen: a category link opens its print types, a
            // print type link its prices, a product link its info, a known web page gets its menu
            // title, and an unknown path uses its URL as the title.
            await StartAsync(web + "/prices/1");
            var printTypes = await TestApp.WaitForPage<PrintTypeSelectorPage, PrintTypeSelectorViewModel>();
            await TestApp.WaitFor(() => printTypes.SubCategories != null, "the print types");
            Assert.Equal("Photo printing", printTypes.SubCategoryTitle);
            Assert.Equal(new[] { "Glossy", "Matte" }, printTypes.SubCategories.Select(p => p.Name));
            // Once the link has been handled, LastDeepLink is null.
            Assert.Null(Mvx.Resolve<IAppSettings>().LastDeepLink);

            await StartAsync(web + "/prices/1/printtypes/2");
            var prices = await TestApp.WaitForPage<PriceSelectorPage, PriceSelectorViewModel>();
            await TestApp.WaitFor(() => prices.CategoryPrices != null, "the prices");
            // Print type 2 of category 1 has only product 102.
            Assert.Equal(new[] { 102 }, prices.CategoryPrices.Select(p => p.Instance.Id));

            await StartAsync(web + "/prices/3/printtypes/3/products/302");
            var product = await TestApp.WaitForPage<ProductInfoPage, ProductInfoViewModel>();
            await TestApp.WaitFor(() => product.Product != null, "the product");
            Assert.Equal("Phone case", product.Product.Name);

            await StartAsync(web + "/deliveries");
            Assert.Equal("Delivery and payment", (await TestApp.WaitForPage<WebBrowserPage, WebBrowserViewModel>()).Title);

            await StartAsync(web + "/orders/7/someone");
            var order = await TestApp.WaitForPage<WebBrowserPage, WebBrowserViewModel>();
            Assert.Equal(("My order", web + "/orders/7/someone"), (order.Title, order.Url));

            await StartAsync(web + "/blog/1");
            var unknown = await TestApp.WaitForPage<WebBrowserPage, WebBrowserViewModel>();
            Assert.Equal((web + "/blog/1", web + "/blog/1"), (unknown.Title, unknown.Url));
        }

        [Fact]
        public async Task J26_WebPage_RunsTheCompactViewOnTheAppsPages_SendsOtherLinksOut_AndClosesWithTheExpectedValues()
        {
            await StartAsync();
            await TestApp.Do("menu", "About us");
            var about = await TestApp.WaitForPage<WebBrowserPage, WebBrowserViewModel>();
            var webView = WebView(TestApp.Top);
            await TestApp.WaitFor(() => !about.IsBusy, "the page");
            Assert.Equal("About us", TestApp.Top.Title);
            Assert.Equal(about.Url, ((UrlWebViewSource)webView.Source).Url);

            // The phone's web view runs the scripts; the user follows a link to another page of the
            // shop, then one to another site.
            var scripts = new List<string>();
            ((IWebViewController)webView).EvaluateJavaScriptRequested += script =>
            {
                // Records each script the view model asks the web view to run and answers null;
                // the lock matters because scripts can arrive on the loader's pool thread.
                lock (scripts) scripts.Add(script);
                return Task.FromResult<string>(null);
            };
            await TestApp.Do("Delivery and payment");
            // Following a link to another shop page keeps it in the same web page and runs the
            // compact view script on it.
            await TestApp.WaitFor(() => scripts.Contains(WebBrowserViewModel.CompactViewJS), "the compact view");
            Assert.Contains($"<{TestApp.Server}/ua/en/deliveries> Delivery /ua/en/deliveries [About us]", string.Join("\n", PagePrinter.Texts(TestApp.Top)));
            // The other site's link carries the shop's address in its query; it still goes out.
            var console = await ConsoleOf(() => TestApp.Do("Photo tips"));
            // A link to another site goes to the phone's browser even with the shop's address in
            // its query, and the web page then closes back to the catalogue.
            Assert.Contains($"[browser] External https://www.example.org/prints?ref={TestApp.Server}", console);
            await TestApp.WaitForPage<CategorySelectorPage, CategorySelectorViewModel>();

            // With InAppUrlSegments, a URL matching one of the patterns closes the page with a
            // result, and the pattern's named group "page" fills Values.
            var result = Mvx.Resolve<IMvxNavigationService>().Navigate<WebBrowserViewModel, ViewModelNavigation.WebBrowserViewModelParams, ViewModelNavigation.WebBrowserViewModelResult>(
                new ViewModelNavigation.WebBrowserViewModelParams { Url = TestApp.Server + "/ua/en/about", InAppUrlSegments = new List<string> { "/(?<page>deliveries)$" } });
            await TestApp.WaitForPage<WebBrowserPage, WebBrowserViewModel>();
            await TestApp.Do("Delivery and payment");
            Assert.Equal("deliveries", (await result).Values["page"]);
            await TestApp.WaitForPage<CategorySelectorPage, CategorySelectorViewModel>();
        }

        /// <summary>
        /// Starts the app as the host does, opened with the app link if one is given, and waits
        /// until the first screen has loaded.
        /// </summary>
        private static async Task<MasterDetailPage> StartAsync(string link = null)
        {
            // Loaded is static, so it is cleared before each start.
            CategorySelectorViewModel.Loaded = false;
            if (link == null)
            {
                await TestApp.StartAsync();
            }
            else
            {
                // With a link, the container is reset and the host is started against the test
                // server with new folders and that link.
                Mvx.Reset();
                await Renrador.Host.Program.StartAsync(TestApp.Server, TestApp.NewFolder(), TestApp.NewFolder(), new AppManager(), page => { }, link);
            }

            var settings = Mvx.Resolve<IAppSettings>();
            await TestApp.WaitFor(() => CategorySelectorViewModel.Loaded && settings.Categories != null, "the first screen");
            return (MasterDetailPage)Application.Current.MainPage;
        }

        private static IEnumerable<Element> Descendants(Element element)
        {
            // Recursive walk of the logical children that lists each child before its own
            // descendants.
            return ((IElementController)element).LogicalChildren.SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        private static WebView WebView(Page page)
        {
            // Single throws unless the page holds exactly one WebView.
            return Descendants(page).OfType<WebView>().Single();
        }

        /// <summary>
        /// What the phone's services (browser, mail, links) were asked while the action ran.
        /// </summary>
        private static async Task<string> ConsoleOf(Func<Task> action)
        {
            var output = Console.Out;
            var console = new StringWriter();
            Console.SetOut(console);
            try
            {
                await action();
                // The short delay lets output from work that goes on after the action returns
                // reach the writer before the console is restored.
                await Task.Delay(100);
            }
            finally
            {
                Console.SetOut(output);
            }

            return console.ToString();
        }
    }
}
