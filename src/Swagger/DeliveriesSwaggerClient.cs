/*
 * Maps each deliveries endpoint to one SwaggerClientBase helper with a route under "deliveries/".
 * Each operation comes as a pair: the short overload passes CancellationToken.None to the full
 * one, which does the work. String and double route values go through Segment; int ids are placed
 * in the route as they are.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger.Base;

namespace Renrador.Mobile.Core.Swagger
{
    /// <summary>
    /// REST client of the deliveries service (api/v1.6/deliveries).
    /// </summary>
    public class DeliveriesSwaggerClient : SwaggerClientBase, IDeliveriesSwaggerClient
    {
        public DeliveriesSwaggerClient(IAppSettings appSettings, RenradorHttpClient httpClient)
            : base(appSettings, httpClient)
        {
        }

        /// <summary>
        /// Same pattern as every short overload here: no token means the request cannot be
        /// cancelled by the caller.
        /// </summary>
        public Task<List<CountryViewModel>> CountriesGetAsync() => CountriesGetAsync(CancellationToken.None);

        public Task<List<CountryViewModel>> CountriesGetAsync(CancellationToken cancellationToken) =>
            HttpGetAsync<List<CountryViewModel>>("deliveries/countries", cancellationToken);

        public Task<List<DeliveryTypeViewModel>> ByCountryCodeGetAsync(string countryCode) => ByCountryCodeGetAsync(countryCode, CancellationToken.None);

        /// <summary>
        /// A country code "DE" gives the route "deliveries/DE"; a code containing "/" is escaped to
        /// "%2F" and stays one segment.
        /// </summary>
        public Task<List<DeliveryTypeViewModel>> ByCountryCodeGetAsync(string countryCode, CancellationToken cancellationToken) =>
            HttpGetAsync<List<DeliveryTypeViewModel>>($"deliveries/{Segment(countryCode)}", cancellationToken);

        /// <summary>
        /// Posts the address as the JSON body to the same route the GET uses, so the server tells
        /// the two calls apart by method only.
        /// </summary>
        public Task<List<DeliveryTypeViewModel>> ByCountryCodePostAsync(string countryCode, DeliveryAddressViewModel address) =>
            ByCountryCodePostAsync(countryCode, address, CancellationToken.None);

        public Task<List<DeliveryTypeViewModel>> ByCountryCodePostAsync(string countryCode, DeliveryAddressViewModel address, CancellationToken cancellationToken) =>
            HttpPostAsync<List<DeliveryTypeViewModel>>($"deliveries/{Segment(countryCode)}", address, cancellationToken);

        /// <summary>
        /// Coordinates go through Segment, so they are formatted with the invariant culture.
        /// </summary>
        public Task<List<DeliveryTypeViewModel>> ByLatitudeByLongitudeGetAsync(double latitude, double longitude, int? radiusKm) =>
            ByLatitudeByLongitudeGetAsync(latitude, longitude, radiusKm, CancellationToken.None);

        /// <summary>
        /// The radiusKm query is left out when null, so the server uses its default radius.
        /// </summary>
        public Task<List<DeliveryTypeViewModel>> ByLatitudeByLongitudeGetAsync(double latitude, double longitude, int? radiusKm, CancellationToken cancellationToken) =>
            HttpGetAsync<List<DeliveryTypeViewModel>>(
                $"deliveries/{Segment(latitude)}/{Segment(longitude)}" + (radiusKm == null ? "" : $"?radiusKm={radiusKm}"), cancellationToken);

        public Task<DeliveryTypeViewModel> IdByIdGetAsync(int id) => IdByIdGetAsync(id, CancellationToken.None);

        /// <summary>
        /// id 7 gives "deliveries/id/7"; the fixed "id" segment keeps this route apart from a
        /// country-code lookup.
        /// </summary>
        public Task<DeliveryTypeViewModel> IdByIdGetAsync(int id, CancellationToken cancellationToken) =>
            HttpGetAsync<DeliveryTypeViewModel>($"deliveries/id/{id}", cancellationToken);
    }
}
