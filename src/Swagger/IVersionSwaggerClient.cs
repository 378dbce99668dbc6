namespace Renrador.Mobile.Core.Swagger
{
    using System = global::System;

    /// <summary>
    /// Version service: whether this app version is supported and which API hosts to use.
    /// </summary>
    public partial interface IVersionSwaggerClient
    {
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<VersionInfoViewModel> GetAsync();

        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<VersionInfoViewModel> GetAsync(System.Threading.CancellationToken cancellationToken);
    }
}
