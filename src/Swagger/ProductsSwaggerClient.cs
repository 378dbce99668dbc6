/*
 * Fetches the catalogue through HttpGetAsync: all categories, the normalized product set of one
 * country, and a single product by id. Short overloads pass CancellationToken.None.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger.Base;

namespace Renrador.Mobile.Core.Swagger
{
    /// <summary>
    /// REST client of the products service (api/v1.6/products).
    /// </summary>
    public class ProductsSwaggerClient : SwaggerClientBase, IProductsSwaggerClient
    {
        public ProductsSwaggerClient(IAppSettings appSettings, RenradorHttpClient httpClient)
            : base(appSettings, httpClient)
        {
        }

        public Task<List<CategoryViewModel>> CategoriesGetAsync() => CategoriesGetAsync(CancellationToken.None);

        public Task<List<CategoryViewModel>> CategoriesGetAsync(CancellationToken cancellationToken) =>
            HttpGetAsync<List<CategoryViewModel>>("products/categories", cancellationToken);

        public Task<NormalizedProductsViewModel> ByCountryCodeGetAsync(string countryCode) => ByCountryCodeGetAsync(countryCode, CancellationToken.None);

        /// <summary>
        /// Returns products together with the categories, countries, print types and suppliers they
        /// point to by id.
        /// </summary>
        public Task<NormalizedProductsViewModel> ByCountryCodeGetAsync(string countryCode, CancellationToken cancellationToken) =>
            HttpGetAsync<NormalizedProductsViewModel>($"products/{Segment(countryCode)}", cancellationToken);

        public Task<ProductViewModel> IdByIdGetAsync(int id) => IdByIdGetAsync(id, CancellationToken.None);

        /// <summary>
        /// id 42 gives "products/id/42"; the fixed "id" segment keeps this route apart from
        /// "products/{countryCode}".
        /// </summary>
        public Task<ProductViewModel> IdByIdGetAsync(int id, CancellationToken cancellationToken) =>
            HttpGetAsync<ProductViewModel>($"products/id/{id}", cancellationToken);
    }
}
