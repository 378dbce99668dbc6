/*
 * Product repository that reads the per-country catalogue and the category list from the cache
 * first, and fetches single products by id live. For the catalogue, a 404 from the cache means
 * that country has nothing and gives an empty model. Other error statuses fall back to the live
 * Swagger client. The category list falls back on any error status.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Renrador.Mobile.Core.Exceptions;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;

namespace Renrador.Mobile.Core.Repositories
{
    public class ProductsCachedRepository : IProductsCachedRepository, IProductsSwaggerClient
    {
        private readonly IProductsSwaggerClient _productsSwaggerClient;
        private readonly IAppSettings _appSettings;
        private readonly CacheRestClient _cacheRestClient;

        public ProductsCachedRepository(
            IProductsSwaggerClient productsSwaggerClient,
            IAppSettings appSettings,
            CacheRestClient cacheRestClient)
        {
            _productsSwaggerClient = productsSwaggerClient;
            _appSettings = appSettings;
            _cacheRestClient = cacheRestClient;
        }

        public Task<NormalizedProductsViewModel> ByCountryCodeGetAsync(string countryCode)
        {
            return ByCountryCodeGetAsync(countryCode, CancellationToken.None);
        }

        public async Task<NormalizedProductsViewModel> ByCountryCodeGetAsync(string countryCode, 
            CancellationToken cancellationToken)
        {
            try
            {
                // A null countryCode throws NullReferenceException here, before any request is
                // made.
                return await _cacheRestClient.GetAsync<NormalizedProductsViewModel>($"products/{countryCode.ToLower()}", cancellationToken);
            }
            catch (BadRequestException ex)
            {
                // All five lists are created empty instead of left null, so callers can enumerate
                // them without null checks. The live service is not asked in this case.
                if (ex.StatusCode == HttpStatusCode.NotFound)
                {
                    return new NormalizedProductsViewModel()
                    {
                        Products = new List<ProductViewModel>(),
                        Categories = new List<CategoryViewModel>(),
                        Countries = new List<CountryViewModel>(),
                        PrintTypes = new List<PrintTypeViewModel>(),
                        Suppliers = new List<SupplierViewModel>()
                    };
                }
                else
                {
                    // Statuses other than 404 are retried against the live service with the code
                    // as passed.
                    return await _productsSwaggerClient.ByCountryCodeGetAsync(countryCode, cancellationToken);
                }
            }
        }

        public Task<List<CategoryViewModel>> CategoriesGetAsync()
        {
            return CategoriesGetAsync(CancellationToken.None);
        }

        public async Task<List<CategoryViewModel>> CategoriesGetAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Unlike the catalogue, a 404 here does not give an empty result but falls back to
                // the live client.
                return await _cacheRestClient.GetAsync<List<CategoryViewModel>>("products/categories", cancellationToken);
            }
            catch (BadRequestException)
            {
                return await _productsSwaggerClient.CategoriesGetAsync(cancellationToken);
            }
        }

        public Task<ProductViewModel> IdByIdGetAsync(int id)
        {
            return _productsSwaggerClient.IdByIdGetAsync(id);
        }

        public Task<ProductViewModel> IdByIdGetAsync(int id, CancellationToken cancellationToken)
        {
            return _productsSwaggerClient.IdByIdGetAsync(id, cancellationToken);
        }
    }
}
