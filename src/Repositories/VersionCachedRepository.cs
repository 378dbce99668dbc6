/*
 * Version repository that reads the version info from the cache first and falls back to the live
 * Swagger client on a non-success cache status. NotCachedGetAsync skips the cache and asks the
 * live service directly.
 */
using System.Threading;
using System.Threading.Tasks;
using Renrador.Mobile.Core.Exceptions;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;

namespace Renrador.Mobile.Core.Repositories
{
    public class VersionCachedRepository 
        : IVersionCachedRepository, IVersionSwaggerClient
    {
        private readonly IVersionSwaggerClient _versionSwaggerClient;
        private readonly IAppSettings _appSettings;
        private readonly CacheRestClient _cacheRestClient;

        public VersionCachedRepository(
            IVersionSwaggerClient versionSwaggerClient,
            IAppSettings appSettings,
            CacheRestClient cacheRestClient)
        {
            _versionSwaggerClient = versionSwaggerClient;
            _appSettings = appSettings;
            _cacheRestClient = cacheRestClient;
        }

        public Task<VersionInfoViewModel> GetAsync()
        {
            return GetAsync(CancellationToken.None);
        }

        public async Task<VersionInfoViewModel> GetAsync(CancellationToken cancellationToken)
        {
            try
            {
               // The cache path is fixed, apart from the region and language prefix that
               // CacheRestClient adds.
               return await _cacheRestClient.GetAsync<VersionInfoViewModel>("version", cancellationToken);
            }
            catch (BadRequestException)
            {
                return await _versionSwaggerClient.GetAsync(cancellationToken);
            }
        }

        /// <summary>
        /// Calls the live client's token-free overload, so this request cannot be cancelled.
        /// </summary>
        public Task<VersionInfoViewModel> NotCachedGetAsync()
        {
            return _versionSwaggerClient.GetAsync();
        }
    }
}
