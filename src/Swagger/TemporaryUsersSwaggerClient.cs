/*
 * Sends an UpdateUserViewModel to the temporary users service by giving the base class's
 * HttpPostAsync the relative path "temporaryusers" and the body. Settings and the shared HTTP
 * client are passed straight through the constructor to the base.
 */
using System.Threading;
using System.Threading.Tasks;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger.Base;

namespace Renrador.Mobile.Core.Swagger
{
    /// <summary>
    /// REST client of the temporary users service (api/v1.6/temporaryusers).
    /// </summary>
    public class TemporaryUsersSwaggerClient : SwaggerClientBase, ITemporaryUsersSwaggerClient
    {
        public TemporaryUsersSwaggerClient(IAppSettings appSettings, RenradorHttpClient httpClient)
            : base(appSettings, httpClient)
        {
        }

        /// <summary>
        /// With no token given, CancellationToken.None is passed, so the caller cannot cancel this
        /// request.
        /// </summary>
        public Task PostAsync(UpdateUserViewModel updateUserViewModel) => PostAsync(updateUserViewModel, CancellationToken.None);

        public Task PostAsync(UpdateUserViewModel updateUserViewModel, CancellationToken cancellationToken) =>
            HttpPostAsync<object>("temporaryusers", updateUserViewModel, cancellationToken);
    }
}
