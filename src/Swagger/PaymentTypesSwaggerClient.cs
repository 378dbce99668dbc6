/*
 * Fetches the payment types of one country through HttpGetAsync, with the short overload passing
 * CancellationToken.None.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger.Base;

namespace Renrador.Mobile.Core.Swagger
{
    /// <summary>
    /// REST client of the payment types service (api/v1.6/paymenttypes).
    /// </summary>
    public class PaymentTypesSwaggerClient : SwaggerClientBase, IPaymentTypesSwaggerClient
    {
        public PaymentTypesSwaggerClient(IAppSettings appSettings, RenradorHttpClient httpClient)
            : base(appSettings, httpClient)
        {
        }

        public Task<List<PaymentTypeViewModel>> ByCountryCodeGetAsync(string countryCode) => ByCountryCodeGetAsync(countryCode, CancellationToken.None);

        /// <summary>
        /// Country code "PL" gives "paymenttypes/PL"; a 204 or blank answer returns null, not an
        /// empty list.
        /// </summary>
        public Task<List<PaymentTypeViewModel>> ByCountryCodeGetAsync(string countryCode, CancellationToken cancellationToken) =>
            HttpGetAsync<List<PaymentTypeViewModel>>($"paymenttypes/{Segment(countryCode)}", cancellationToken);
    }
}
