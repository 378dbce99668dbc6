using System.Collections.Generic;
using MvvmCross.Platform;
using Renrador.Mobile.Core.OptionModules;
using Renrador.Mobile.Core.PaymentModules;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using Renrador.Mobile.Core.ViewModels;
using Renrador.Mobile.Core.ViewModels.Navigation;
using Xunit;

namespace Renrador.Mobile.Core.Tests
{
    public class ViewModelRulesTests
    {
        public ViewModelRulesTests()
        {
            TestApp.Setup();
        }

        [Fact]
        public void OptionModules_AreFoundByShortName_AndAnUnknownNameGetsTheNothingModule()
        {
            var manager = Mvx.Resolve<IOptionModuleManager>();

            // Option modules are looked up by the name without its OptionModule suffix.
            Assert.IsType<CountDiscountOptionModule>(manager.Create("CountDiscount"));
            Assert.IsType<PhoneCoverCaseSelectorOptionModule>(manager.Create("PhoneCoverCaseSelector"));
            // The full class name is not a known short name and falls back to the nothing module
            // instead of failing.
            Assert.IsType<NothingOptionModule>(manager.Create("CountDiscountOptionModule"));
        }

        [Fact]
        public void PaymentModules_AreFoundByClassName_AndGetTheirPaymentAndDeliveryType()
        {
            var manager = Mvx.Resolve<IPaymentManager>();
            // Payment modules, in contrast, need the full class name.
            var paymentType = new PaymentTypeViewModel { ImplementationType = "LiqPayPaymentModule" };
            var deliveryType = new DeliveryTypeViewModel();

            var module = manager.Get(paymentType, deliveryType);

            Assert.IsType<LiqPayPaymentModule>(module);
            Assert.Same(paymentType, module.PaymentType);
            Assert.Same(deliveryType, module.DeliveryType);
            // A short payment name finds no module and returns null.
            Assert.Null(manager.Get(new PaymentTypeViewModel { ImplementationType = "LiqPay" }, deliveryType));
        }

        [Fact]
        public void OrderItemImage_TurnsThePrintToThePhoto_AndGivesTheDpiOfTheCrop()
        {
            // The test photo is 3000 by 1500 pixels, so it is landscape.
            var photo = TestApp.Photo(TestApp.NewFolder(), "wide.jpg", 3000, 1500);
            var viewModel = Mvx.IocConstruct<OrderAddItemViewModel>();
            viewModel.Prepare(new ViewModelNavigation.SelectedPhotoViewModelParam
            {
                FileInfo = photo,
                Product = new ProductViewModel
                {
                    MinCount = 1,
                    Options = new List<ProductOptionViewModel>(),
                    // 10 x 15 cm portrait print.
                    SizeType = new SizeTypeViewModel { PrintWidth = 100, PrintHeight = 150 }
                }
            });

            // The crop and dpi values are read only after ViewAppearing has run.
            viewModel.ViewAppearing();

            // The landscape photo turns the print to 15 x 10: the crop frame is 3:2 wide.
            Assert.Equal(1.5, viewModel.CropWidth / viewModel.CropHeight, 3);
            Assert.Equal(360, viewModel.ImageWidth);
            Assert.Equal(1, viewModel.CropScale);
            // 1500 px over 10 cm (3.937 in) limits the filled crop.
            Assert.Equal(381, (int)viewModel.Dpi);
            // 381 over 160 is about 2.38, checked to one decimal place.
            Assert.Equal(381 / 160.0, viewModel.MaxScale, 1);
            Assert.False(viewModel.ImageIsLoading);
        }
    }
}
