namespace Renrador.Mobile.Core.Swagger
{
    using System = global::System;

    /// <summary>
    /// Products resource service.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NSwag", "12.0.0.0 (NJsonSchema v9.12.2.0 (Newtonsoft.Json v11.0.0.0))")]
    public partial interface IProductsSwaggerClient
    {
        /// <summary>
        /// Returns the categories list.
        /// </summary>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.List<CategoryViewModel>> CategoriesGetAsync();

        /// <summary>
        /// Returns the categories list.
        /// </summary>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.List<CategoryViewModel>> CategoriesGetAsync(System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Returns the products list for specified country.
        /// </summary>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<NormalizedProductsViewModel> ByCountryCodeGetAsync(string countryCode);

        /// <summary>
        /// Returns the products list for specified country.
        /// </summary>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<NormalizedProductsViewModel> ByCountryCodeGetAsync(string countryCode, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Returns the product with specified id.
        /// </summary>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ProductViewModel> IdByIdGetAsync(int id);

        /// <summary>
        /// Returns the product with specified id.
        /// </summary>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ProductViewModel> IdByIdGetAsync(int id, System.Threading.CancellationToken cancellationToken);
    }
}
