using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using Xunit;

namespace Renrador.Mobile.Core.Tests
{
    public class OrderJobsTests
    {
        /// <summary>
        /// The files of these ids the server misses for the app's user, read back by posting a
        /// photo order of them through the app's order client (an order is made when none is missing).
        /// </summary>
        internal static async Task<List<string>> ShortfallAsync(params string[] fileIds)
        {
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
                await Mvx.Resolve<IOrdersSwaggerClient>().PostAsync(order);
                return new List<string>();
            }
            catch (SwaggerException<OrderExceptionResultViewModel> ex)
            {
                return ex.Result.ShortfallFileIds;
            }
        }
    }
}
