namespace Renrador.Mobile.Core.Swagger
{
    using System = global::System;

    /// <summary>
    /// Payment types service.
    /// </summary>
    public partial interface IPaymentTypesSwaggerClient
    {
        /// <summary>
        /// Returns the payment types available in the specified country.
        /// </summary>
        /// <param name="countryCode">ISO 3166-1 alpha-2 two-letter country code.</param>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.List<PaymentTypeViewModel>> ByCountryCodeGetAsync(string countryCode);

        /// <summary>
        /// Returns the payment types available in the specified country.
        /// </summary>
        /// <param name="countryCode">ISO 3166-1 alpha-2 two-letter country code.</param>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.List<PaymentTypeViewModel>> ByCountryCodeGetAsync(string countryCode, System.Threading.CancellationToken cancellationToken);
    }
}
