/*
 * Checks the photo side of an order: picking photos from a paged grid, the order item screen with
 * its crop size, DPI, minimum count and options, and the crop screen. The internal helpers
 * OpenPhotoListAsync, OpenProductAsync and SelectAsync are shared with the payment and order
 * tests. They start the app, tap through the category and product to the photo list and open a
 * photo's item screen, each waiting until its screen has loaded. Option and Png build test
 * products and photos, and Toggle drives an option switch the way the page does.
 * CategorySelectorViewModel.Loaded is static, so it is reset before each start and in Dispose.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Renrador.Host;
using Renrador.Mobile.Core.Behaviors;
using Renrador.Mobile.Core.CustomControls;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Pages;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using Renrador.Mobile.Core.ViewModels;
using Renrador.Mobile.Core.ViewModels.Navigation;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

namespace Renrador.Mobile.Core.Tests
{
    public class PhotoJobsTests : System.IDisposable
    {
        /// <summary>
        /// The app's static start flag is left as a new process has it.
        /// </summary>
        public void Dispose() => CategorySelectorViewModel.Loaded = false;

        [Fact]
        public async Task J9_PickPhotos_GridOfThreeWithPaging_SelectAddsAnItem_UnselectRemovesItAndItsUploadedCopy()
        {
            // 300 tiny photos and the two large ones make 302, more than the grid loads at first.
            var folder = TestApp.NewFolder();
            for (var i = 0; i < 300; i++)
            {
                TestApp.Photo(folder, $"small{i:000}.jpg", 30, 20);
            }

            var wide = Png(folder, "wide.png", 1800, 1200);
            var tall = TestApp.Photo(folder, "tall.jpg", 1200, 1800);
            var photoList = await OpenPhotoListAsync(folder, "Photo printing", "10x15 - 4,50");
            await TestApp.Do("wide.png", "Add", "tall.jpg", "Add");
            // 9 = two prints at 4,50.
            await TestApp.WaitFor(() => photoList.TotalPrice == 9, "two prints");

            // The grid showed 300 of the 302 photos, three to a row; the row 20 from the end coming
            // on the screen loaded the rest.
            Assert.Equal(101, photoList.CheckablePhotoList.Count);
            // 302 photos three to a row make 100 full rows and a last row of 2.
            Assert.All(photoList.CheckablePhotoList.Take(100), row => Assert.Equal(3, row.CountPhoto));
            // Empty cells and images without file info are left out, so the count is of real
            // photos only.
            var photos = photoList.CheckablePhotoList.SelectMany(r => r.Images).Where(i => i?.FileInfo != null).Select(i => i.FileInfo.FileId).ToList();
            Assert.Equal(302, photos.Distinct().Count());
            // Both added photos carry a check mark in the first row.
            Assert.Contains(PagePrinter.Texts(TestApp.Top), t => t.StartsWith("- tall.jpg \u2714 | wide.png \u2714 | small"));
            Assert.Contains("Selected: 2", PagePrinter.Texts(TestApp.Top));

            // The upload screen's part: the wide photo's copy is on the server.
            var orders = Mvx.Resolve<IOrderManager>();
            var wideFile = orders.GetOrderItems().Single(o => o.Files[0].FileInfo.FileId == wide.FileId).Files[0];
            // A user is created on the server first, then the wide photo's copy is uploaded as the
            // upload screen would do it.
            await Mvx.Resolve<IServerDataHolder>().CreateUpdateUserAsync(new UpdateUserViewModel { Email = "ann@example.com" });
            Assert.True(await Mvx.Resolve<IFileUploadManager>().UploadAsync(wideFile, false, CancellationToken.None));
            // Marked Uploaded by hand, so unselecting the photo has an uploaded copy to remove.
            wideFile.UploadStatus = TransformedFileUploadStatus.Uploaded;

            // The first tap asks to remove the photo and "false" cancels, so both items remain;
            // the second tap removes it.
            TestApp.Answer("false");
            await TestApp.Do("wide.png");
            Assert.Equal(2, orders.GetOrderItems().Count);
            await TestApp.Do("wide.png");
            await TestApp.WaitFor(() => orders.GetOrderItems().Count == 1, "the photo unselected");

            Assert.Contains("[confirm] Remove this photo from the order? -> Cancel", TestApp.Dialogs.ToString());
            Assert.False(photoList.CheckablePhotoList.FindCheckableImage(wide.FileId).IsChecked);
            Assert.Equal(4.5, photoList.TotalPrice);
            Assert.Equal("Selected: 1", photoList.CategoryBarCounts);
            // The server copy is removed in the background: this polls up to 50 times, 50 ms
            // apart, until ShortfallAsync reports the file.
            for (var i = 0; i < 50 && !(await OrderJobsTests.ShortfallAsync(wideFile.CompositeId)).Any(); i++)
            {
                await Task.Delay(50);
            }

            Assert.Equal(new[] { wideFile.CompositeId }, await OrderJobsTests.ShortfallAsync(wideFile.CompositeId));

            // The permission status is static, so the finally puts it back for later tests even if
            // the wait fails.
            CrossPermissions.Status = PermissionStatus.Denied;
            try
            {
                ((ICommand)photoList.RefreshCommand).Execute(null);
                await TestApp.WaitFor(() => TestApp.Dialogs.ToString().Contains("[alert] The app has no access to your photos"), "denied alert");
            }
            finally
            {
                CrossPermissions.Status = PermissionStatus.Granted;
            }

            // The refused refresh leaves the grid already loaded as it was.
            Assert.Equal(101, photoList.CheckablePhotoList.Count);
        }

        [Fact]
        public async Task J10_OrderItem_SizesTheCropFromPhotoAndPrint_EnforcesMinimumAndRequiredOptions_OkRemoveCancel()
        {
            var folder = TestApp.NewFolder();
            // A 600x900 portrait photo.
            var tall = TestApp.Photo(folder, "tall.jpg", 600, 900);
            var photoList = await OpenPhotoListAsync(folder, "Magnets", "Magnet 10x15");
            var orders = Mvx.Resolve<IOrderManager>();

            var item = await SelectAsync("tall.jpg");

            // The 15 x 10 cm magnet turns to the portrait photo: 600 px over 10 cm is 152 DPI.
            Assert.Equal(new[] { 360.0, 540.0, 360.0, 540.0, 1.0 }, new[] { item.ImageWidth, item.ImageHeight, item.CropWidth, item.CropHeight, item.CropScale });
            // 600 px over 10 / 2,54 inches is 152,4 DPI, cut to 152 by the cast.
            Assert.Equal(152, (int)item.Dpi);
            // The item opens at its minimum count of 2.
            Assert.Equal(2, item.MinCount);
            Assert.Equal(2, item.Count);
            // Cancel adds nothing and leaves the photo unchecked.
            await TestApp.Do("Cancel");
            Assert.Empty(orders.GetOrderItems());
            Assert.False(photoList.CheckablePhotoList.FindCheckableImage(tall.FileId).IsChecked);

            // Add is refused until the required option is chosen; switched on, it asks its value.
            item = await SelectAsync("tall.jpg");
            await TestApp.Do("Add");
            Assert.Contains("[alert] Please choose the option \"Finish\".", TestApp.Dialogs.ToString());
            Assert.True(item.IsShowOptions);
            // "Matte" answers the Finish choice when it is switched on; "false" declines the
            // low-resolution confirm of the first Add, so the page stays open.
            TestApp.Answer("Matte", "false");
            await TestApp.Do("switch Finish", "Add");
            Assert.Same(item, TestApp.Top.BindingContext);
            // The second Add accepts that confirm; 70 = 2 magnets at 35.
            await TestApp.Do("Add");
            await TestApp.WaitFor(() => photoList.TotalPrice == 70, "the magnet added");

            var added = orders.GetOrderItems().Single();
            Assert.Equal(2, added.Count);
            Assert.Equal(152, added.Files.Single().Dpi);
            // The saved options hold only Finish, with the chosen value.
            Assert.Equal("2001=Matte", string.Join(",", added.FileOptions.Select(o => o.ProductOptionId + "=" + o.Value)));
            // One low-resolution confirm for each of the two Adds.
            Assert.Equal(2, Regex.Matches(TestApp.Dialogs.ToString(), "confirm\\] The photo resolution is low").Count);
            Assert.Contains("- tall.jpg \u2714", PagePrinter.Texts(TestApp.Top));

            // A picked folder opens its newest photo, here the added one with its saved settings;
            // Remove hands back a deleted item.
            await TestApp.Do("Pick folder");
            // The picked folder's newest photo is the one added, so its item page opens in edit
            // mode with the saved Finish.
            item = await TestApp.WaitForPage<OrderAddItemPage, OrderAddItemViewModel>();
            Assert.True(item.IsEditMode);
            Assert.Equal("Matte", item.Options.Single().Value);
            // Remove deletes the item and the total drops to 0.
            await TestApp.Do("Remove");
            await TestApp.WaitFor(() => photoList.TotalPrice == 0, "the magnet removed");
            Assert.Empty(orders.GetOrderItems());
            Assert.False(photoList.CheckablePhotoList.FindCheckableImage(tall.FileId).IsChecked);
        }

        [Fact]
        public async Task J10a_OptionRules_EachModuleOnToggleGivesItsValue_OptionsWithoutAModuleAlertOrPrompt()
        {
            var photo = TestApp.Photo(TestApp.NewFolder(), "wide.jpg", 1500, 1000);
            // Reset so the wait below sees this start's categories, not a previous test's.
            CategorySelectorViewModel.Loaded = false;
            await TestApp.StartAsync();
            await TestApp.WaitFor(() => CategorySelectorViewModel.Loaded, "categories");
            // Each option's module decides what its switch does; the last two have no module and
            // fall back on their type, a boolean showing its description and a string prompting
            // with it.
            var options = new[]
            {
                Option("WithFields", ProductOptionViewModelType.Boolean, "Printed with white borders"),
                Option("RequestSizeCanvas", ProductOptionViewModelType.String, "Size in cm"),
                Option("CountDiscount", ProductOptionViewModelType.Boolean, "Add {0} more", "{\"Min\":1}"),
                Option("CountDiscount", ProductOptionViewModelType.Boolean, "Add {0} more to get 10% off", "{\"Min\":3}"),
                Option("DiscountShare", ProductOptionViewModelType.String, "Share this: {0}"),
                Option("ManualQualityImprovement", ProductOptionViewModelType.String, "What to improve?"),
                Option("OptionSelector", ProductOptionViewModelType.String, "Frame colour", "{\"Options\":[\"Black\",\"White\"]}"),
                Option("PhoneCoverCaseSelector", ProductOptionViewModelType.String, "Your phone"),
                Option("Hologram", ProductOptionViewModelType.Boolean, "A hologram"),
                Option(null, ProductOptionViewModelType.Boolean, "Packed in a gift box"),
                Option(null, ProductOptionViewModelType.String, "Text on the back"),
            };
            // Ids count from 9001 in list order, so an option's id minus 9000 is its index plus
            // one, which the FileOptions check at the end uses.
            for (var i = 0; i < options.Length; i++)
            {
                options[i].Id = 9001 + i;
                options[i].Sorting = i;
            }

            // The print size starts at 200 x 300; the canvas size option later turns the answered
            // 30 x 40 into 300 and 400.
            var product = new ProductViewModel
            {
                Id = 900, Name = "Canvas", Price = 100, MinCount = 1, QuantitySet = 1, Options = options.ToList(),
                PrintType = new PrintTypeViewModel { Name = "Canvas" },
                SizeType = new SizeTypeViewModel { PrintWidth = 200, PrintHeight = 300 }
            };
            // The item page is opened by navigation with a product built here, not one from the
            // catalogue; `closed` completes with the added item once OK closes the page.
            var closed = Mvx.Resolve<IMvxNavigationService>().Navigate<OrderAddItemViewModel, ViewModelNavigation.SelectedPhotoViewModelParam, OrderItemModel>(
                new ViewModelNavigation.SelectedPhotoViewModelParam { FileInfo = photo, Product = product });
            var item = await TestApp.WaitForPage<OrderAddItemPage, OrderAddItemViewModel>();
            await TestApp.WaitFor(() => !item.IsBusy && !item.ImageIsLoading, "order item");

            // Answers in the order the options ask: width and height of the canvas, acceptance of
            // the share confirm, the improvement text, the frame colour, the phone and the back
            // text.
            TestApp.Answer("30", "40", "true", "sharpen the faces", "White", "Pixel 8", "Happy birthday");
            foreach (var option in item.Options)
            {
                // Every option is switched on in list order, each taking its answers from the
                // queue above.
                await Toggle(item, option);
            }

            // The canvas is 30 x 40 cm now, turned to the wide photo, which fits whole with borders:
            // 1500 px over 40 cm.
            Assert.Equal(new[] { 300, 400 }, new[] { product.SizeType.PrintWidth, product.SizeType.PrintHeight });
            Assert.Equal(270, item.ImageHeight);
            // 1500 px over 40 / 2,54 inches is 95,25 DPI, cut to 95.
            Assert.Equal(95, (int)item.Dpi);
            Assert.True(item.CropWithFields);
            Assert.Equal(Aspect.AspectFit, item.ImageAspect);
            // The share option's value is a generated promo code of five hex digits, also used in
            // the share text.
            var promo = (string)item.Options[4].Value;
            Assert.Matches("^[0-9A-F]{5}$", promo);
            // One count discount ends on and the other off, the module needing a newer app leaves
            // null, and the two options without a module hold true and the prompted text.
            Assert.Equal(new object[] { true, "30x40", true, false, promo, "sharpen the faces", "White", "Pixel 8", null, true, "Happy birthday" }, item.Options.Select(o => o.Value));
            var dialogs = TestApp.Dialogs.ToString();
            Assert.Contains("[alert] Printed with white borders", dialogs);
            Assert.Contains("[alert] Add 3 more to get 10% off", dialogs);
            Assert.Contains("[confirm] Share this: Order photo prints in the Renrador app and get a discount with promo code " + promo, dialogs);
            Assert.Contains("[actionsheet] Frame colour [Black | White] -> White", dialogs);
            Assert.Contains("[alert] This option needs a newer version of the app", dialogs);
            Assert.Contains("[alert] Packed in a gift box", dialogs);
            Assert.Contains("[prompt] Text on the back -> Happy birthday", dialogs);

            // A refused canvas size leaves the row's switch off; switched on again, it asks again.
            TestApp.Answer("abc", "30", "40");
            // The first switch turns the size off, the second turns it on and asks again; "abc" is
            // refused, which leaves it off.
            await TestApp.Do("Extras", "switch RequestSizeCanvas", "switch RequestSizeCanvas");
            Assert.Contains("- RequestSizeCanvas (1,00 грн.) | (off)", PagePrinter.Texts(TestApp.Top));
            // On once more, it asks width and height again and takes 30 and 40.
            await TestApp.Do("switch RequestSizeCanvas");
            // Three width prompts: the first toggle, the refused one and this one.
            Assert.Equal(3, Regex.Matches(TestApp.Dialogs.ToString(), "Enter the width ->").Count);
            Assert.Equal("30x40", item.Options[1].Value);

            // Switched off: no value, and no more borders.
            await Toggle(item, item.Options[0], false);
            // Switching the back text off leaves it out of the saved options.
            await Toggle(item, item.Options[10], false);
            Assert.Null(item.Options[0].Value);
            Assert.False(item.CropWithFields);
            Assert.Equal(Aspect.AspectFill, item.ImageAspect);

            // 95 DPI needs no confirmation with the quality improvement chosen.
            await ((IMvxAsyncCommand)item.OkCommand).ExecuteAsync();
            // The page closes on OK, so the navigation task completes with the added item.
            var added = await closed;
            Assert.DoesNotContain("The photo resolution is low", TestApp.Dialogs.ToString());
            // Only options holding a value are saved: indexes 1, 2, 4, 5, 6, 7 and 9; index 3 is
            // false, index 8 null, and 0 and 10 are off.
            Assert.Equal(new[] { 2, 3, 5, 6, 7, 8, 10 }, added.FileOptions.Select(o => o.ProductOptionId - 9000));
            Assert.Equal(95, added.Files.Single().Dpi);
        }

        [Fact]
        public async Task J11_Crop_OpensWithTheItemsCrop_OkGivesTheRotatedCroppedImage_BackChangesNothing()
        {
            var folder = TestApp.NewFolder();
            var wide = TestApp.Photo(folder, "wide.jpg", 1500, 1000);
            await OpenPhotoListAsync(folder, "Photo printing", "10x15 - 4,50");

            var item = await SelectAsync("wide.jpg");
            await TestApp.Do("Crop");
            var crop = await TestApp.WaitForPage<CropImagePage, CropImageViewModel>();
            Assert.Equal(wide.FileId, crop.Image.FileId);
            // The crop screen opens with the item's crop size and maximum scale, at a scale of 1.
            Assert.Equal(new[] { item.CropWidth, item.CropHeight, 1, item.MaxScale }, new[] { crop.CropWidth, crop.CropHeight, crop.CropScale, crop.MaxScale });
            // The fingers' pinch and pan zoom and move the photo; the slider turns it.
            crop.CropScale = 1.25;
            crop.CropXOffset = -45;
            // Crop carries scale, offset and rotation back to the item, which builds a rotation
            // and then a crop transformation.
            await TestApp.Do("set Rotate=90", "Crop");
            Assert.Equal(new[] { 1.25, -45, 90 }, new[] { item.CropScale, item.CropXOffset, item.CropRotation });
            Assert.Equal(new[] { "RotateTransformation", "CropTransformation" }, item.Transformations.Select(t => t.GetType().Name));

            await TestApp.Do("Crop");
            // Reopening the crop gives a new view model, which starts from the item's saved scale
            // of 1.25.
            await TestApp.WaitFor(() => TestApp.Top.BindingContext is CropImageViewModel again && again != crop, "crop again");
            crop = (CropImageViewModel)TestApp.Top.BindingContext;
            Assert.Equal(1.25, crop.CropScale);
            crop.CropScale = 1.5;
            // Cancel drops the 1.5, so the item keeps 1.25.
            await TestApp.Do("Cancel");
            Assert.Equal(1.25, item.CropScale);
            await TestApp.Do("Add");
            await TestApp.WaitFor(() => Mvx.Resolve<IOrderManager>().AnyOrderItems(), "the print added");

            // The photo turned a quarter and cut to a 3:2 window zoomed 1.25 times: 1490 x 1000 / 1.25.
            var file = Mvx.Resolve<IOrderManager>().GetOrderItems().Single().Files.Single();
            using (var stream = await file.GetImageStreamAsync())
            using (var bitmap = SKBitmap.Decode(stream))
            {
                Assert.Equal(new[] { 1192, 800 }, new[] { bitmap.Width, bitmap.Height });
            }

            Assert.Equal("wide.png", file.FileName);
        }

        /// <summary>
        /// Switches an option on as the page's EventToCommandBehavior does.
        /// </summary>
        internal static Task Toggle(OrderAddItemViewModel item, SelectedOption option, bool on = true)
        {
            // The parameter mirrors what EventToCommandBehavior passes: the option and a
            // ToggledEventArgs with the switch's new state.
            return ((IMvxAsyncCommand<object>)item.OnOptionToggledCommandAsync).ExecuteAsync(
                new CommandParameterEventArgs { CommandParameter = option, EventArgs = new ToggledEventArgs(on) });
        }

        /// <summary>
        /// Starts the app and taps the category, the product and OK on its info, as the user does,
        /// up to the photo list with its photos loaded.
        /// </summary>
        internal static async Task<PhotoListViewModel> OpenPhotoListAsync(string photos, string category, string product, string data = null)
        {
            // Reset before the start, so the wait below sees this start's categories and not a
            // previous test's.
            CategorySelectorViewModel.Loaded = false;
            await TestApp.StartAsync(photos, data);
            await TestApp.WaitFor(() => CategorySelectorViewModel.Loaded, "categories");
            return await OpenProductAsync(category, product);
        }

        /// <summary>
        /// From the categories, as above.
        /// </summary>
        internal static async Task<PhotoListViewModel> OpenProductAsync(string category, string product)
        {
            // OK closes the product's info and opens its photo list.
            await TestApp.Do(category, product, "OK");
            var photoList = await TestApp.WaitForPage<PhotoListPage, PhotoListViewModel>();
            // Waits for the list to be idle and to hold at least one row.
            await TestApp.WaitFor(() => !photoList.IsBusy && photoList.CheckablePhotoList.Any(), "photos");
            return photoList;
        }

        /// <summary>
        /// Taps a photo of the list: its order item screen, once it has loaded the photo.
        /// </summary>
        internal static async Task<OrderAddItemViewModel> SelectAsync(string photo)
        {
            await TestApp.Do(photo);
            var item = await TestApp.WaitForPage<OrderAddItemPage, OrderAddItemViewModel>();
            // Waits until the page is idle and its image has loaded, so crop size, DPI and counts
            // are set.
            await TestApp.WaitFor(() => !item.IsBusy && !item.ImageIsLoading, "order item");
            return item;
        }

        /// <summary>
        /// An option of 1 with that module (or none), named after it.
        /// </summary>
        private static ProductOptionViewModel Option(string module, ProductOptionViewModelType type, string description, string parameters = null)
        {
            // Without a module the name is the type's name; the name labels the page's switch, as
            // in "switch RequestSizeCanvas", and its price of 1 shows on that row.
            return new ProductOptionViewModel
            {
                Name = module ?? type.ToString(), Price = 1, Type = type,
                Description = description, ImplementationType = module, ImplementationTypeParams = parameters
            };
        }

        /// <summary>
        /// A PNG photo, as TestApp.Photo writes a JPEG one.
        /// </summary>
        internal static PhotoFile Png(string folder, string name, int width, int height)
        {
            var path = Path.Combine(folder, name);
            // A bitmap of one colour, encoded as PNG and written to the folder; the returned
            // PhotoFile points at that path.
            using (var bitmap = new SKBitmap(width, height))
            {
                bitmap.Erase(SKColors.Coral);
                using (var data = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100))
                {
                    File.WriteAllBytes(path, data.ToArray());
                }
            }

            return new PhotoFile(path);
        }
    }
}
