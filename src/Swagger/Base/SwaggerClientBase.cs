/*
 * Builds and sends every JSON request of the REST clients and turns the answer into a typed result
 * or an exception. The four Http*Async helpers fix the method and body and pass into SendAsync.
 * SendAsync joins IAppSettings.BackendApiUrl, ApiPath and the route, asks for JSON, reads the
 * whole body as text, and then either deserializes it or throws. Subclasses build routes with
 * Segment and call SendAsync directly when they need a custom body or a typed error.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Renrador.Mobile.Core.Services.Interfaces;

namespace Renrador.Mobile.Core.Swagger.Base
{
    /// <summary>
    /// Request code shared by the REST clients. The URL is built from IAppSettings.BackendApiUrl
    /// on every request, because the host may be switched after a client was created. A
    /// non-success status throws SwaggerException; an empty body or 204 gives default(T).
    /// </summary>
    public abstract class SwaggerClientBase
    {
        /// <summary>
        /// Carries the slashes on both sides, so routes are written without a leading slash, as in
        /// "deliveries/countries".
        /// </summary>
        private const string ApiPath = "/api/v1.6/";

        private readonly IAppSettings _appSettings;
        private readonly HttpClient _httpClient;

        protected SwaggerClientBase(IAppSettings appSettings, HttpClient httpClient)
        {
            _appSettings = appSettings;
            _httpClient = httpClient;
        }

        protected Task<T> HttpGetAsync<T>(string route, CancellationToken cancellationToken)
        {
            // A null isErrorResult means any failure status throws a plain SwaggerException, never
            // the typed one.
            return SendAsync<T, object>(HttpMethod.Get, route, null, null, cancellationToken);
        }

        protected Task<T> HttpPostAsync<T>(string route, object body, CancellationToken cancellationToken)
        {
            // The body is serialized before sending; a null body becomes the JSON text null.
            return SendAsync<T, object>(HttpMethod.Post, route, ToJsonContent(body), null, cancellationToken);
        }

        protected Task<T> HttpPutAsync<T>(string route, object body, CancellationToken cancellationToken)
        {
            return SendAsync<T, object>(HttpMethod.Put, route, ToJsonContent(body), null, cancellationToken);
        }

        protected Task HttpDeleteAsync(string route, CancellationToken cancellationToken)
        {
            // With T as object, any answer body is deserialized and dropped; a 204 returns null.
            return SendAsync<object, object>(HttpMethod.Delete, route, null, null, cancellationToken);
        }

        /// <summary>
        /// Sends the request. When the status is not a success and isErrorResult accepts the status
        /// and body, the body is read as TError and thrown as SwaggerException&lt;TError&gt;.
        /// </summary>
        protected async Task<T> SendAsync<T, TError>(HttpMethod method, string route, HttpContent content,
            Func<int, string, bool> isErrorResult, CancellationToken cancellationToken)
        {
            // TrimEnd strips every trailing slash of the base, so a base ending in "/" and one
            // ending in "//" both give exactly one slash before "api", followed by the route, e.g.
            // ".../api/v1.6/orders/5/u".
            var url = _appSettings.BackendApiUrl.TrimEnd('/') + ApiPath + route;

            using (var request = new HttpRequestMessage(method, url) { Content = content })
            {
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                // ConfigureAwait(false) keeps the rest of this method off the caller's
                // synchronization context; the awaiting caller still resumes on its own.
                using (var response = await _httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false))
                {
                    var status = (int)response.StatusCode;
                    // Read before the status check because both the error path (message, typed
                    // error) and the success path need the text.
                    var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    if (!response.IsSuccessStatusCode)
                    {
                        // Response and content headers are merged so the exception carries every
                        // header the server sent.
                        var headers = response.Headers
                            .Concat(response.Content.Headers)
                            .ToDictionary(h => h.Key, h => h.Value);
                        var message = $"{method} {url} answered {status} {response.ReasonPhrase}";

                        // The typed error is tried only when a predicate is given, the body has
                        // text and the predicate accepts this status and body;
                        // OrdersSwaggerClient, for example, accepts any 4xx.
                        if (isErrorResult != null && !string.IsNullOrWhiteSpace(body) && isErrorResult(status, body))
                        {
                            TError result;
                            try
                            {
                                result = JsonConvert.DeserializeObject<TError>(body);
                            }
                            catch (JsonException)
                            {
                                // Text that is not valid JSON for TError leaves the default, which
                                // for a class result falls through to the plain exception.
                                result = default(TError);
                            }

                            if (result != null)
                            {
                                throw new SwaggerException<TError>(message, status, body, headers, result, null);
                            }
                        }

                        // Every failure without a usable typed error ends here, including a body
                        // that deserializes to null, such as the text null.
                        throw new SwaggerException(message, status, body, headers, null);
                    }

                    // 204 or a blank body returns default(T). For list and class results this is
                    // null, so a caller of e.g. CountriesGetAsync must allow null.
                    if (status == 204 || string.IsNullOrWhiteSpace(body))
                    {
                        return default(T);
                    }

                    // A success body that is not valid JSON for T lets JsonConvert's exception
                    // escape rather than a SwaggerException.
                    return JsonConvert.DeserializeObject<T>(body);
                }
            }
        }

        /// <summary>
        /// Escapes a value for use as one path segment of a route.
        /// </summary>
        protected static string Segment(object value)
        {
            // Numbers are formatted with the invariant culture, so 52.5 stays "52.5" on any
            // device. "a b/c" becomes "a%20b%2Fc", so a value cannot add path segments.
            return Uri.EscapeDataString(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
        }

        protected static HttpContent ToJsonContent(object body)
        {
            // Uses JsonConvert's default settings; the JsonProperty attributes on the DTOs still
            // decide names and null handling.
            return new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        }
    }
}
