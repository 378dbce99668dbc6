/*
 * Payment-type repository that reads the per-country list from the cache first and falls back to
 * the live Swagger client on BadRequestException. The token-free overload runs the same
 * cache-first path with CancellationToken.None.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Renrador.Mobile.Core.Exceptions;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;

namespace Renrador.Mobile.Core.Repositories
{
    public class PaymentTypesCachedRepository 
        : IPaymentTypesCachedRepository, IPaymentTypesSwaggerClient
    {
        private readonly IPaymentTypesSwaggerClient _paymentTypesSwaggerClient;
        private readonly IAppSettings _appSettings;
        private readonly CacheRestClient _cacheRestClient;

        public PaymentTypesCachedRepository(
            IPaymentTypesSwaggerClient paymentTypesSwaggerClient,
            IAppSettings appSettings,
            CacheRestClient cacheRestClient)
        {
            _paymentTypesSwaggerClient = paymentTypesSwaggerClient;
            _appSettings = appSettings;
            _cacheRestClient = cacheRestClient;
        }

        public Task<List<PaymentTypeViewModel>> ByCountryCodeGetAsync(string countryCode)
        {
            return ByCountryCodeGetAsync(countryCode, CancellationToken.None);
        }

        public async Task<List<PaymentTypeViewModel>> ByCountryCodeGetAsync(string countryCode, 
            CancellationToken cancellationToken)
        {
            try
            {
                // Lower-casing applies only to the cache path; a null countryCode throws before
                // any request.
                return await _cacheRestClient.GetAsync<List<PaymentTypeViewModel>>($"paymenttypes/{countryCode.ToLower()}", cancellationToken);
            }
            catch (BadRequestException)
            {
                // Any non-success cache status, 404 included, sends the request to the live
                // service with the original country code.
                return await _paymentTypesSwaggerClient.ByCountryCodeGetAsync(countryCode, cancellationToken);
            }
        }
    }
}
