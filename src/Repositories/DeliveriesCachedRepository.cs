/*
 * Delivery repository that implements the live Swagger client interface as well, so it can be used
 * wherever that client is expected. The country list and the per-country delivery types are read
 * from the cache first and fall back to the live client on BadRequestException. Address POSTs,
 * coordinate searches and id lookups always go straight to the live client. The token-free cached
 * overloads pass CancellationToken.None to their own token overloads, so they also use the cache
 * path.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Renrador.Mobile.Core.Exceptions;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;

namespace Renrador.Mobile.Core.Repositories
{
    public class DeliveriesCachedRepository 
        : IDeliveriesCachedRepository, IDeliveriesSwaggerClient
    {
        private readonly IDeliveriesSwaggerClient _deliveriesSwaggerClient;
        private readonly IAppSettings _appSettings;
        private readonly CacheRestClient _cacheRestClient;

        public DeliveriesCachedRepository(
            IDeliveriesSwaggerClient deliveriesSwaggerClient,
            IAppSettings appSettings,
            CacheRestClient cacheRestClient)
        {
            _deliveriesSwaggerClient = deliveriesSwaggerClient;
            _appSettings = appSettings;
            _cacheRestClient = cacheRestClient;
        }

        public Task<List<DeliveryTypeViewModel>> ByCountryCodeGetAsync(string countryCode)
        {
            return ByCountryCodeGetAsync(countryCode, CancellationToken.None);
        }

        public async Task<List<DeliveryTypeViewModel>> ByCountryCodeGetAsync(string countryCode,
            CancellationToken cancellationToken)
        {
            try
            {
                // The code is lower-cased only for the cache path; the fallback gets it as passed.
                // A null countryCode throws NullReferenceException here, which the catch does not
                // handle.
                return await _cacheRestClient.GetAsync<List<DeliveryTypeViewModel>>($"deliveries/{countryCode.ToLower()}", cancellationToken);
            }
            catch (BadRequestException)
            {
                // Any non-success cache status, including 404, leads to this live request with the
                // same token.
                return await _deliveriesSwaggerClient.ByCountryCodeGetAsync(countryCode, cancellationToken);
            }
        }

        public Task<List<DeliveryTypeViewModel>> ByCountryCodePostAsync(string countryCode,
            DeliveryAddressViewModel address)
        {
            // Address-based queries depend on the caller's address, so they are not served from
            // the cache.
            return _deliveriesSwaggerClient.ByCountryCodePostAsync(countryCode, address);
        }

        public Task<List<DeliveryTypeViewModel>> ByCountryCodePostAsync(string countryCode,
            DeliveryAddressViewModel address, CancellationToken cancellationToken)
        {
            return _deliveriesSwaggerClient.ByCountryCodePostAsync(countryCode, address, cancellationToken);
        }

        public Task<List<DeliveryTypeViewModel>> ByLatitudeByLongitudeGetAsync(double latitude, double longitude, int? radiusKm)
        {
            return _deliveriesSwaggerClient.ByLatitudeByLongitudeGetAsync(latitude, longitude, radiusKm);
        }

        public Task<List<DeliveryTypeViewModel>> ByLatitudeByLongitudeGetAsync(double latitude, double longitude, int? radiusKm,
            CancellationToken cancellationToken)
        {
            return _deliveriesSwaggerClient.ByLatitudeByLongitudeGetAsync(latitude, longitude, radiusKm, cancellationToken);
        }

        public Task<List<CountryViewModel>> CountriesGetAsync()
        {
            return CountriesGetAsync(CancellationToken.None);
        }

        public async Task<List<CountryViewModel>> CountriesGetAsync(CancellationToken cancellationToken)
        {
            try
            {
                // The country list is cached under a fixed path, so it varies only by the region
                // and language prefix that CacheRestClient adds.
                return await _cacheRestClient.GetAsync<List<CountryViewModel>>($"deliveries/countries", cancellationToken);
            }
            catch (BadRequestException)
            {
                return await _deliveriesSwaggerClient.CountriesGetAsync(cancellationToken);
            }
        }

        /// <summary>
        /// Single delivery types by id are always fetched live.
        /// </summary>
        public Task<DeliveryTypeViewModel> IdByIdGetAsync(int id)
        {
            return _deliveriesSwaggerClient.IdByIdGetAsync(id);
        }

        public Task<DeliveryTypeViewModel> IdByIdGetAsync(int id, CancellationToken cancellationToken)
        {
            return _deliveriesSwaggerClient.IdByIdGetAsync(id, cancellationToken);
        }
    }
}
