namespace Renrador.Mobile.Core.Swagger
{
    using System = global::System;

    /// <summary>
    /// Temporary users service: creates or updates the app's user.
    /// </summary>
    public partial interface ITemporaryUsersSwaggerClient
    {
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task PostAsync(UpdateUserViewModel updateUserViewModel);

        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task PostAsync(UpdateUserViewModel updateUserViewModel, System.Threading.CancellationToken cancellationToken);
    }
}
