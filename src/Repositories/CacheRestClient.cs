/*
 * Downloads a pre-built JSON document from the cache area of the configured web URL and
 * deserializes it. The path is made from the lower-cased region and language of the current
 * culture plus the caller's url. A non-success status becomes a BadRequestException that carries
 * the status code, which the cached repositories catch to fall back to the live Swagger clients.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Platform.Platform;
using Newtonsoft.Json;
using Renrador.Mobile.Core.Exceptions;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;

namespace Renrador.Mobile.Core.Repositories
{
    public class CacheRestClient
    {
        private readonly IAppSettings _appSettings;
        private readonly IMvxJsonConverter _mvxJsonConverter;
        private readonly IMvxTrace _mvxTrace;
        private readonly ILocalizeService _localizeService;

        public CacheRestClient(
                IAppSettings appSettings,
                IMvxJsonConverter mvxJsonConverter,
                ILocalizeService localizeService,
                IMvxTrace mvxTrace)
        {
            _appSettings = appSettings;
            _mvxJsonConverter = mvxJsonConverter;
            _mvxTrace = mvxTrace;
            _localizeService = localizeService;
        }

        public async Task<T> GetAsync<T>(string url, CancellationToken cancellationToken)  where T: class
        {
            var countryCode = _localizeService.CurrentRegionInfo.TwoLetterISORegionName.ToLower();
            var languageCode = _localizeService.CurrentCultureInfo.TwoLetterISOLanguageName.ToLower();

            using (var httpClient = new System.Net.Http.HttpClient())
            {
                // Example: region DE, language de and url "version" request WebUrl +
                // "/cache/de/de/api/v1.6/version/data.json". Network failures and cancellation
                // raise HttpClient's own exceptions, not BadRequestException, so the repositories'
                // fallbacks do not catch them.
                using (var response = await httpClient.GetAsync(_appSettings.WebUrl + $"/cache/{countryCode}/{languageCode}/api/v1.6/{url}/data.json", cancellationToken))
                 {
                    // The body is read before the status check, so it is read on error responses
                    // too, even though only the status code is kept.
                    string responseText = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        return _mvxJsonConverter.DeserializeObject<T>(responseText);
                    }
                    else
                    {
                        throw new BadRequestException()
                        {
                            StatusCode = response.StatusCode
                        };
                    }
                }
            }
        }
    }
}
