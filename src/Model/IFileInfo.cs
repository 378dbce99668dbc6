/*
 * Describes an image file by id and name, with async access to its stream, a thumbnail stream
 * factory and its size.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Renrador.Mobile.Core.Model
{
    public interface IFileInfo : IEquatable<IFileInfo>
    {
        string FileId { get; }

        string FileName { get; }

        Task<Stream> GetImageStreamAsync();

        Task<Func<Stream>> GetThumbnailAsync(double width, double height);

        Task<ImageSize> GetImageSizeAsync();

    }
}
