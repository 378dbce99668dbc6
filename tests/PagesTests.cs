/*
 * Checks each page and the price and delivery converters without going through the order screens.
 * The page test finds every concrete page type and maps it to its view model by name. It builds
 * that view model from the container, calls Prepare with a known or default parameter, and binds
 * it. Then it searches the page's texts for anything still shaped like a resource key. The
 * converter tests call the converters directly on hand-made models and check the money text for
 * worked cases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Renrador.Host;
using Renrador.Mobile.Core.Converters;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.PaymentModules;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using Renrador.Mobile.Core.ViewModels.Navigation;
using Xamarin.Forms;
using Xunit;

namespace Renrador.Mobile.Core.Tests
{
    public class PagesTests
    {
        /// <summary>
        /// This pattern matches an untranslated key such as "Main_MakeOrder", a capitalised word,
        /// an underscore and more; text like "10x15" does not match.
        /// </summary>
        private static readonly Regex ResourceKey = new Regex(@"^[A-Z][A-Za-z0-9]*_[A-Za-z0-9_]+$");

        [Fact]
        public async Task EveryPage_OpensWithItsViewModel_WithNoMissingResourceStringOrType()
        {
            // The server data is loaded first, because view models read it when they are built or
            // bound.
            TestApp.Setup(TestApp.Server);
            await Mvx.Resolve<IServerDataHolder>().InitAsync();
            var photo = TestApp.Photo(TestApp.NewFolder(), "photo.jpg", 600, 400);
            // These parameters are keyed by the type that a view model's Prepare takes; other
            // types are built with their parameterless constructor.
            var parameters = new Dictionary<Type, object>
            {
                { typeof(ViewModelNavigation.CropImageParam), new ViewModelNavigation.CropImageParam { Image = photo, CropWidth = 300, CropHeight = 200, CropScale = 1, MaxScale = 2 } },
                { typeof(ViewModelNavigation.SelectedPhotoViewModelParam), new ViewModelNavigation.SelectedPhotoViewModelParam { FileInfo = photo, Product = Product() } },
                { typeof(ViewModelNavigation.PhotoListParam), new ViewModelNavigation.PhotoListParam { Product = Product() } },
            };
            var pages = typeof(App).Assembly.GetTypes().Where(t => typeof(Page).IsAssignableFrom(t) && !t.IsAbstract).ToList();

            foreach (var pageType in pages)
            {
                // The progress lines on stderr show which page was being handled if a page or
                // binding crashes the run.
                System.Console.Error.WriteLine("PAGE " + pageType.Name);
                var page = (Page)Activator.CreateInstance(pageType);
                // The namespace part and the suffix are swapped, so X.Pages.OrderReviewPage maps
                // to X.ViewModels.OrderReviewViewModel. throwOnError makes a missing view model
                // fail the test.
                var viewModelType = typeof(App).Assembly.GetType(Regex.Replace(pageType.FullName.Replace(".Pages.", ".ViewModels."), "Page$", "ViewModel"), true);
                // SingleOrDefault throws if a view model has more than one Prepare with a single
                // parameter.
                var prepare = viewModelType.GetMethods().SingleOrDefault(m => m.Name == "Prepare" && m.GetParameters().Length == 1);
                var parameterType = prepare?.GetParameters()[0].ParameterType;
                // A page is skipped when its parameter can neither be looked up nor built.
                if (parameterType != null && !parameters.ContainsKey(parameterType) && parameterType.GetConstructor(Type.EmptyTypes) == null)
                {
                    continue;
                }

                // IocConstruct fills the constructor's dependencies from the container.
                var viewModel = Mvx.IocConstruct(viewModelType);
                // When there is no Prepare, the null-conditional call skips the whole call,
                // argument included, so the null parameterType is never looked up.
                prepare?.Invoke(viewModel, new[] { parameters.TryGetValue(parameterType, out var p) ? p : Activator.CreateInstance(parameterType) });
                System.Console.Error.WriteLine("VM " + viewModelType.Name);
                // Binding runs the page's bindings and converters, which is where a missing
                // resource string or type shows up.
                page.BindingContext = viewModel;
                System.Console.Error.WriteLine("BOUND");

                // Brackets are trimmed because a text may show a key inside brackets.
                var untranslated = PagePrinter.Texts(page).Where(t => t != null && ResourceKey.IsMatch(t.Trim('[', ']'))).ToList();
                Assert.True(untranslated.Count == 0, $"{pageType.Name}: {string.Join(", ", untranslated)}");
            }

            // The lower bound guards against the type scan finding too few pages and passing
            // vacuously.
            Assert.True(pages.Count >= 18);
        }

        [Fact]
        public void PriceAndPaymentRateConverters_ShowTheRegionsMoney_AndTheFeeOnWhatTheBuyerPays()
        {
            TestApp.Setup();
            // Setting the region to Great Britain makes the money text use pounds.
            Mvx.Resolve<ILocalizeService>().CurrentRegionInfo = new System.Globalization.RegionInfo("GB");
            var module = Mvx.Resolve<IPaymentManager>().Get(
                new PaymentTypeViewModel { ImplementationType = "LiqPayPaymentModule", ExtraFeePercentage = 10, BaseExtraFee = 1 },
                new DeliveryTypeViewModel { PaymentSide = DeliveryTypeViewModelPaymentSide.Client });

            // 12.5 is shown as "£12.50"; the parameter is a resource key.
            var price = new PriceCalcConverter().Convert(12.5, typeof(string), "Main_MakeOrder", null);
            // With the client paying for delivery, the fee is figured on 40 + 10 = 50: 10% is 5,
            // and the total paid is 55.
            var rate = new PaymentAdditionalRateConverter().Convert(new PaymentTypeOrderModel { PaymentModule = module, TotalPrintCost = 40, TotalDeliveryCost = 10 }, typeof(string), null, null);
            // The side is changed on the module's own delivery type, and the module is reused.
            module.DeliveryType.PaymentSide = DeliveryTypeViewModelPaymentSide.Supplier;
            // With the supplier paying for delivery, only the 5 of prints counts. 10% would be
            // 0.50, yet the expected text holds £1.00, the base fee.
            var rateWithoutDelivery = new PaymentAdditionalRateConverter().Convert(new PaymentTypeOrderModel { PaymentModule = module, TotalPrintCost = 5, TotalDeliveryCost = 10 }, typeof(string), null, null);

            Assert.Contains("£12.50", (string)price);
            Assert.Contains("£5.00", (string)rate);
            Assert.Contains("£55.00", (string)rate);
            Assert.Contains("£1.00", (string)rateWithoutDelivery);
        }

        [Fact]
        public void DeliveryConverters_TellWhatIsPaidNow_AtTheOffice_OrThatNoRateFits()
        {
            TestApp.Setup();
            // The one rate takes up to weight 2, packing weight 0.5 included, at price 7 plus
            // packing 1.
            var deliveryType = new DeliveryTypeViewModel
            {
                PaymentSide = DeliveryTypeViewModelPaymentSide.Client,
                FreeDeliveryMinCostThreshold = 100,
                Rates = new List<DeliveryRateViewModel> { new DeliveryRateViewModel { Weight = 2, PackingWeight = 0.5, Price = 7, PackingPrice = 1 } }
            };
            DeliveryTypeOrderModel Order(double weight, double cost) => new DeliveryTypeOrderModel
            {
                DeliveryTypeViewModel = deliveryType,
                OrderCost = cost,
                SupplierETA = 30,
                Weights = new List<DeliveryWeightBySupplier> { new DeliveryWeightBySupplier { SupplierId = 1, Weight = weight } }
            };
            string Info1(DeliveryTypeOrderModel m) => (string)new DeliveryInfo1Converter().Convert(m, typeof(string), null, null);
            string Info2(DeliveryTypeOrderModel m) => (string)new DeliveryInfo2Converter().Convert(m, typeof(string), null, null);

            // The weight 1 + 0.5 = 1.5 fits the limit of 2, so the amount paid now is 7 + 1 = 8.
            var paidNow = Info1(Order(1, 50));
            // A cost of 150 reaches the 100 threshold, so delivery is free and the text is empty.
            var free = Info1(Order(1, 150));
            // The weight 1.8 + 0.5 = 2.3 exceeds the limit of 2, so no rate fits and the text is a
            // message without the 8.00 price.
            var tooHeavy = Info1(Order(1.8, 50));
            deliveryType.PaymentSide = DeliveryTypeViewModelPaymentSide.Supplier;
            // With the supplier side, the second converter shows 7.00 to pay at the office,
            // without the packing 1.
            var atOffice = Info2(Order(1, 50));

            // No region is set in this test, so only the number is checked and not a currency
            // sign.
            Assert.Contains("8.00", paidNow);
            Assert.Equal(string.Empty, free);
            Assert.NotEqual(string.Empty, tooHeavy);
            Assert.DoesNotContain("8.00", tooHeavy);
            Assert.Contains("7.00", atOffice);
            Assert.Contains("2", (string)new DeliveryETAConverter().Convert(Order(1, 50), typeof(string), null, null));
        }

        /// <summary>
        /// A minimal product with one required Boolean option and empty lists, so view models built
        /// from it find no null collections.
        /// </summary>
        private static ProductViewModel Product() => new ProductViewModel
        {
            Id = 1, Name = "10x15", Price = 0.5, QuantitySet = 1, MinCount = 1,
            SizeType = new SizeTypeViewModel { PrintWidth = 100, PrintHeight = 150 },
            Supplier = new SupplierViewModel { Id = 1, SupportedDeliveryTypeIds = new List<int>() },
            PrintType = new PrintTypeViewModel { Id = 1, Name = "Glossy" },
            Categories = new List<CategoryViewModel> { new CategoryViewModel { Id = 1, Name = "Photo" } },
            Options = new List<ProductOptionViewModel> { new ProductOptionViewModel { Id = 10, Name = "Border", Type = ProductOptionViewModelType.Boolean, IsRequired = true } },
            ImageUrls = new List<string>()
        };
    }
}
