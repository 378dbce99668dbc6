namespace Renrador.Mobile.Core.Swagger
{
    using System = global::System;

    /// <summary>
    /// The service responsible for uploading files. The following actions are possible:<br/><br/>POST /api/files - Create file<br/>DELETE /api/files/{id} - Delete file
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NSwag", "12.0.0.0 (NJsonSchema v9.12.2.0 (Newtonsoft.Json v11.0.0.0))")]
    public partial interface IFilesSwaggerClient
    {
        /// <param name="id">Image unique identifier.</param>
        /// <param name="userId">User unique identifier.</param>
        /// <param name="name">Image name.</param>
        /// <param name="length">Image size.</param>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<UploadFileResponseViewModel> PostAsync(string id, string userId, string name, long length, string parentId, object uploadedFile);

        /// <param name="id">Image unique identifier.</param>
        /// <param name="userId">User unique identifier.</param>
        /// <param name="name">Image name.</param>
        /// <param name="length">Image size.</param>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<UploadFileResponseViewModel> PostAsync(string id, string userId, string name, long length, string parentId, object uploadedFile, System.Threading.CancellationToken cancellationToken);

        /// <param name="fileId">File id.</param>
        /// <param name="userId">User id.</param>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task ByFileIdByUserIdDeleteAsync(string fileId, string userId);

        /// <param name="fileId">File id.</param>
        /// <param name="userId">User id.</param>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task ByFileIdByUserIdDeleteAsync(string fileId, string userId, System.Threading.CancellationToken cancellationToken);
    }
}
