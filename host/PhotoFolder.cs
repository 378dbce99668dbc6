/*
 * Serves the image files of one folder as the app's photos. GetAllAsync lists files with a listed
 * extension, newest last write first, keeps that list and pages through it. Each entry is a
 * PhotoFile whose id is its full path, so serializing gives that path and deserializing rebuilds
 * an equal entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Services.Interfaces;
using SkiaSharp;

namespace Renrador.Host
{
    /// <summary>
    /// The phone's gallery: the image files of one folder, newest first.
    /// </summary>
    public class PhotoFolder : IPhotoEnumerator
    {
        /// <summary>
        /// Compared with the lowercased extension, so "IMG.JPG" matches ".jpg".
        /// </summary>
        private static readonly string[] Extensions = { ".jpg", ".jpeg", ".png" };
        private readonly string _folder;
        private List<IFileInfo> _files;

        public PhotoFolder(string folder)
        {
            _folder = folder;
        }

        public Task<List<IFileInfo>> GetAllAsync(bool refresh, int skip, int take)
        {
            // The list is read once and reused for later pages until refresh is true; files added
            // meanwhile stay unseen.
            if (_files == null || refresh)
            {
                // A missing folder gives an empty list, not an exception.
                _files = Directory.Exists(_folder)
                    ? Directory.GetFiles(_folder)
                        .Where(f => Extensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                        .OrderByDescending(File.GetLastWriteTimeUtc)
                        .Select(f => (IFileInfo)new PhotoFile(f))
                        .ToList()
                    : new List<IFileInfo>();
            }

            // With 5 files, skip 4 and take 10 give the last file; a skip past the end gives an
            // empty list.
            return Task.FromResult(_files.Skip(skip).Take(take).ToList());
        }

        /// <summary>
        /// Picking a folder gives the photos of this folder.
        /// </summary>
        public Task<List<IFileInfo>> GetPickedFiles() => GetAllAsync(true, 0, int.MaxValue);

        public string SerializeFileInfo(IFileInfo fileInfo) => ((PhotoFile)fileInfo).Path;

        public IFileInfo DeserializeFileInfo(string serialized) => new PhotoFile(serialized);
    }

    /// <summary>
    /// One photo file; its id is its full path.
    /// </summary>
    public class PhotoFile : IFileInfo
    {
        public PhotoFile(string path)
        {
            // A full path makes two spellings of one file equal under Equals.
            Path = System.IO.Path.GetFullPath(path);
        }

        public string Path { get; }

        public string FileId => Path;

        public string FileName => System.IO.Path.GetFileName(Path);

        public Task<Stream> GetImageStreamAsync() => Task.FromResult<Stream>(File.OpenRead(Path));

        /// <summary>
        /// Width and height are ignored; each call of the returned function opens a new stream of
        /// the whole file.
        /// </summary>
        public Task<Func<Stream>> GetThumbnailAsync(double width, double height) => Task.FromResult<Func<Stream>>(() => File.OpenRead(Path));

        public Task<ImageSize> GetImageSizeAsync()
        {
            using (var codec = SKCodec.Create(Path))
            {
                return Task.FromResult(new ImageSize { Width = (uint)codec.Info.Width, Height = (uint)codec.Info.Height });
            }
        }

        /// <summary>
        /// Only ids are compared, so any IFileInfo with the same path counts as equal.
        /// </summary>
        public bool Equals(IFileInfo other) => other != null && other.FileId == FileId;
    }
}
