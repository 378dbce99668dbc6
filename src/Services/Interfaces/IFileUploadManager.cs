/*
 * Uploads files or deletes them by id, and every call can be cancelled. Progress is reported
 * through an event, not through return values.
 */
using Renrador.Mobile.Core.Model;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Renrador.Mobile.Core.Services.Interfaces
{
    public interface IFileUploadManager
    {
        Task DeleteAsync(string fileId, CancellationToken cancellationToken);

        /// <summary>
        /// Overload for transformed files; it takes a withParent flag that the other overload
        /// lacks.
        /// </summary>
        Task<bool> UploadAsync(TransformedFileInfo fi, bool withParent, CancellationToken cancellationToken);

        /// <summary>
        /// Both uploads return false on failure; progress comes through OnProgressChanged.
        /// </summary>
        Task<bool> UploadAsync(IFileInfo fi, CancellationToken cancellationToken);

        event EventHandler<FileUploadProgress> OnProgressChanged;
    }
}
