/*
 * Uploads one file as a multipart form and deletes uploaded files by file and user id. The upload
 * builds its own MultipartFormDataContent and calls SendAsync directly so that a matching error
 * body comes back as UploadFileExceptionResponseViewModel. The delete goes through HttpDeleteAsync
 * with escaped segments.
 */
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger.Base;

namespace Renrador.Mobile.Core.Swagger
{
    /// <summary>
    /// REST client of the files service (api/v1.6/files).
    /// </summary>
    public class FilesSwaggerClient : SwaggerClientBase, IFilesSwaggerClient
    {
        public FilesSwaggerClient(IAppSettings appSettings, RenradorHttpClient httpClient)
            : base(appSettings, httpClient)
        {
        }

        public Task<UploadFileResponseViewModel> PostAsync(string id, string userId, string name, long length, string parentId, object uploadedFile) =>
            PostAsync(id, userId, name, length, parentId, uploadedFile, CancellationToken.None);

        /// <summary>
        /// Posts a multipart form with the fields FileUploadManager sends; uploadedFile is a Stream
        /// or a byte[]. An error body with isNoUserException throws
        /// SwaggerException&lt;UploadFileExceptionResponseViewModel&gt;.
        /// </summary>
        public Task<UploadFileResponseViewModel> PostAsync(string id, string userId, string name, long length, string parentId, object uploadedFile,
            CancellationToken cancellationToken)
        {
            // Field names must match what the server binds: Id, UserId, Name, Length, the optional
            // ParentId and UploadedFile.
            var content = new MultipartFormDataContent();
            content.Add(new StringContent(id), "Id");
            content.Add(new StringContent(userId), "UserId");
            content.Add(new StringContent(name), "Name");
            // Written with the invariant culture, so the text form of Length does not depend on
            // the device culture.
            content.Add(new StringContent(length.ToString(CultureInfo.InvariantCulture)), "Length");
            // A null ParentId leaves the field out of the form entirely rather than sending an
            // empty value.
            if (parentId != null)
            {
                content.Add(new StringContent(parentId), "ParentId");
            }
            // A Stream is sent as is and read while sending; anything that is not a Stream is cast
            // to byte[], so any other type fails here with InvalidCastException. The third
            // argument sets the part's file name to name.
            content.Add(uploadedFile is Stream stream ? new StreamContent(stream) : (HttpContent)new ByteArrayContent((byte[])uploadedFile), "UploadedFile", name);

            // The predicate is a case-sensitive text search of the raw body on any failure status;
            // a matching body that deserializes throws the typed exception, even when the flag
            // inside is false.
            return SendAsync<UploadFileResponseViewModel, UploadFileExceptionResponseViewModel>(HttpMethod.Post, "files", content,
                (status, body) => body.Contains("isNoUserException"), cancellationToken);
        }

        public Task ByFileIdByUserIdDeleteAsync(string fileId, string userId) => ByFileIdByUserIdDeleteAsync(fileId, userId, CancellationToken.None);

        /// <summary>
        /// fileId "a b" and userId "u1" give "files/a%20b/u1".
        /// </summary>
        public Task ByFileIdByUserIdDeleteAsync(string fileId, string userId, CancellationToken cancellationToken) =>
            HttpDeleteAsync($"files/{Segment(fileId)}/{Segment(userId)}", cancellationToken);
    }
}
