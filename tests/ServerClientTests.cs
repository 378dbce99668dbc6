/*
 * Runs the app's registered server clients and cached repositories against the in-process shop
 * server that TestApp starts once and shares across tests. Each test gets a freshly reset
 * container. The tests cover the per-country catalogue, an order whose missing upload blocks
 * creation until the file is posted, and file deletion. In the deletion test a repeated 404 passes
 * through the retry helper without an exception, while a 400 still escapes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Repositories;
using Renrador.Mobile.Core.Swagger;
using Xunit;

namespace Renrador.Mobile.Core.Tests
{
    /// <summary>
    /// The app's own server clients and cached repositories against the shop's server stand-in.
    /// </summary>
    public class ServerClientTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each Fact starts from a reset Mvx
        /// container with new temp folders, pointed at the shared server.
        /// </summary>
        public ServerClientTests()
        {
            TestApp.Setup(TestApp.Server);
        }

        [Fact]
        public async Task Catalogue_IsReadThroughTheWebCache_PerCountry()
        {
            var products = Mvx.Resolve<IProductsCachedRepository>();
            var version = await Mvx.Resolve<IVersionCachedRepository>().GetAsync();

            var ua = await products.ByCountryCodeGetAsync("UA");
            var gb = await products.ByCountryCodeGetAsync("GB");
            // A country with no catalogue yields an empty product list rather than an error.
            var none = await products.ByCountryCodeGetAsync("PL");

            Assert.Equal(TestApp.Server, version.HostList.Single().Host);
            // Product 101 costs 4.5 in the UA catalogue; the order test below relies on the same
            // price.
            Assert.Equal(4.5, ua.Products.Single(p => p.Id == 101).Price);
            Assert.All(gb.Products, p => Assert.Equal(2, p.CountryId));
            Assert.Empty(none.Products);
        }

        [Fact]
        public async Task Order_WaitsForItsFiles_ThenIsCreatedWithItsCosts_AndChangesStatus()
        {
            var userId = Guid.NewGuid().ToString();
            // The order and file endpoints refer to this user, so it is registered as a temporary
            // user first.
            await Mvx.Resolve<ITemporaryUsersSwaggerClient>().PostAsync(new UpdateUserViewModel { Id = userId });
            var orders = Mvx.Resolve<IOrdersSwaggerClient>();
            var order = new OrderViewModel
            {
                UserId = userId,
                DeliveryCountryId = 1,
                DeliveryTypeId = 1,
                PaymentTypeId = 2,
                UserCurrency = "UAH",
                Details = new List<OrderDetailsViewModel>
                {
                    new OrderDetailsViewModel
                    {
                        ProductId = 101,
                        SupplierId = 1,
                        Count = 10,
                        UploadedFiles = new List<UploadedFileViewModel> { new UploadedFileViewModel { FileId = "photo-1", Dpi = 300 } },
                        FileOptions = new List<FileOptionViewModel>()
                    }
                }
            };

            // Posting before photo-1 is uploaded is rejected, and the typed exception's Result
            // lists each file id still missing.
            var missing = await Assert.ThrowsAsync<SwaggerException<OrderExceptionResultViewModel>>(() => orders.PostAsync(order));
            Assert.Equal(new[] { "photo-1" }, missing.Result.ShortfallFileIds);

            await Mvx.Resolve<IFilesSwaggerClient>().PostAsync("photo-1", userId, "photo-1.jpg", 3, null, new MemoryStream(new byte[] { 1, 2, 3 }));
            // The same order object is posted again, now that its file exists.
            var result = await orders.PostAsync(order);
            var status = await orders.UpdateOrderStatusPutAsync(new UpdateOrderStatusViewModel
            {
                OrderId = result.OrderId,
                UserId = userId,
                OrderStatus = UpdateOrderStatusViewModelOrderStatus.WaitingForPayment
            });

            // Ten units at 4.5 give 45, and that plus delivery, packing and extra fee must equal
            // TotalCost to two decimal places.
            Assert.Equal(10 * 4.5 + result.DeliveryCost + result.PackingCost + result.ExtraFeeCost, result.TotalCost, 2);
            Assert.True(result.ExtraFeeCost > 0);
            Assert.True(status.IsOk);
        }

        [Fact]
        public async Task DeletedFile_IsNotFoundAgain_WhichTheRetryHelperTurnsIntoNothing_WhileBadRequestsThrow()
        {
            var userId = Guid.NewGuid().ToString();
            await Mvx.Resolve<ITemporaryUsersSwaggerClient>().PostAsync(new UpdateUserViewModel { Id = userId });
            var files = Mvx.Resolve<IFilesSwaggerClient>();
            await files.PostAsync("photo-2", userId, "photo-2.jpg", 2, null, new MemoryStream(new byte[] { 1, 2 }));

            await files.ByFileIdByUserIdDeleteAsync("photo-2", userId);
            // Deleting an id that is already gone answers 404.
            var again = await Assert.ThrowsAsync<SwaggerException>(() => files.ByFileIdByUserIdDeleteAsync("photo-2", userId));
            Assert.Equal(404, again.StatusCode);
            // A third delete, wrapped in the retry helper, is expected to finish without throwing.
            await TaskRetryExtensions.ToFunc(() => files.ByFileIdByUserIdDeleteAsync("photo-2", userId)).OperationWithBasicRetryAsync();

            var unknownProduct = new OrderViewModel { UserId = userId, DeliveryCountryId = 1, DeliveryTypeId = 1, PaymentTypeId = 2, Details = new List<OrderDetailsViewModel> { new OrderDetailsViewModel { ProductId = 999, Count = 1 } } };
            // ThrowsAnyAsync also accepts types derived from SwaggerException; the unknown product
            // 999 is refused with 400, which the retry helper lets through.
            var error = await Assert.ThrowsAnyAsync<SwaggerException>(() =>
                TaskRetryExtensions.ToFunc(() => Mvx.Resolve<IOrdersSwaggerClient>().PostAsync(unknownProduct)).OperationWithBasicRetryAsync());
            Assert.Equal(400, error.StatusCode);
        }
    }
}
