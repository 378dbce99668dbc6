/*
 * Fetches the server's version info as a VersionInfoViewModel by giving the base class's
 * HttpGetAsync the relative path "version".
 */
using System.Threading;
using System.Threading.Tasks;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger.Base;

namespace Renrador.Mobile.Core.Swagger
{
    /// <summary>
    /// REST client of the version service (api/v1.6/version).
    /// </summary>
    public class VersionSwaggerClient : SwaggerClientBase, IVersionSwaggerClient
    {
        public VersionSwaggerClient(IAppSettings appSettings, RenradorHttpClient httpClient)
            : base(appSettings, httpClient)
        {
        }

        /// <summary>
        /// Passes CancellationToken.None, so the caller cannot cancel this request.
        /// </summary>
        public Task<VersionInfoViewModel> GetAsync() => GetAsync(CancellationToken.None);

        public Task<VersionInfoViewModel> GetAsync(CancellationToken cancellationToken) =>
            HttpGetAsync<VersionInfoViewModel>("version", cancellationToken);
    }
}
