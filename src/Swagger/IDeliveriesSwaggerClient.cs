namespace Renrador.Mobile.Core.Swagger
{
    using System = global::System;

    /// <summary>
    /// Service for retreiving deliveries, delivery locations and delivery addresses.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NSwag", "12.0.0.0 (NJsonSchema v9.12.2.0 (Newtonsoft.Json v11.0.0.0))")]
    public partial interface IDeliveriesSwaggerClient
    {
        /// <summary>
        /// Returns a list of all available countries.
        /// </summary>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.List<CountryViewModel>> CountriesGetAsync();

        /// <summary>
        /// Returns a list of all available countries.
        /// </summary>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.List<CountryViewModel>> CountriesGetAsync(System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Returns a list of all available delivery types for defined country.
        /// </summary>
        /// <param name="countryCode">ISO 3166-1 alpha-2 two-letter country code.</param>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.List<DeliveryTypeViewModel>> ByCountryCodeGetAsync(string countryCode);

        /// <summary>
        /// Returns a list of all available delivery types for defined country.
        /// </summary>
        /// <param name="countryCode">ISO 3166-1 alpha-2 two-letter country code.</param>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.List<DeliveryTypeViewModel>> ByCountryCodeGetAsync(string countryCode, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Returns a list of delivery types available for specified location.
        /// </summary>
        /// <param name="countryCode">ISO 3166-1 alpha-2 two-letter country code.</param>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.List<DeliveryTypeViewModel>> ByCountryCodePostAsync(string countryCode, DeliveryAddressViewModel address);

        /// <summary>
        /// Returns a list of delivery types available for specified location.
        /// </summary>
        /// <param name="countryCode">ISO 3166-1 alpha-2 two-letter country code.</param>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.List<DeliveryTypeViewModel>> ByCountryCodePostAsync(string countryCode, DeliveryAddressViewModel address, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Returns a list of delivery types available within the radius (KM) around specified <br/>location.If the radius parameter is not specified, the defailt radius (20 KM) will be used.
        /// </summary>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.List<DeliveryTypeViewModel>> ByLatitudeByLongitudeGetAsync(double latitude, double longitude, System.Nullable<int> radiusKm);

        /// <summary>
        /// Returns a list of delivery types available within the radius (KM) around specified <br/>location.If the radius parameter is not specified, the defailt radius (20 KM) will be used.
        /// </summary>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.List<DeliveryTypeViewModel>> ByLatitudeByLongitudeGetAsync(double latitude, double longitude, System.Nullable<int> radiusKm, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Returns a delivery types by specified identifier.
        /// </summary>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeliveryTypeViewModel> IdByIdGetAsync(int id);

        /// <summary>
        /// Returns a delivery types by specified identifier.
        /// </summary>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeliveryTypeViewModel> IdByIdGetAsync(int id, System.Threading.CancellationToken cancellationToken);
    }
}
