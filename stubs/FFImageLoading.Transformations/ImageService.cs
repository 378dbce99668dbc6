// Stand-in for FFImageLoading's ImageService (not served here): loads an image from a stream,
// applies the transformations in order and encodes the result, handing the pixel work to SkiaSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Cache;
using FFImageLoading.Work;
using SkiaSharp;

namespace FFImageLoading
{
    /// <summary>
    /// Entry point for loading and transforming images.
    /// </summary>
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        /// <summary>
        /// This stand-in keeps no memory cache, so there is nothing to drop.
        /// </summary>
        public void InvalidateMemoryCache()
        {
        }

        public TaskParameter LoadStream(Func<CancellationToken, Task<Stream>> stream)
        {
            return new TaskParameter(stream);
        }
    }

    /// <summary>
    /// One load: the stream source, the cache choice and the transformations to apply.
    /// </summary>
    public class TaskParameter : IDisposable
    {
        private readonly Func<CancellationToken, Task<Stream>> _stream;
        private IList<ITransformation> _transformations = new List<ITransformation>();

        internal TaskParameter(Func<CancellationToken, Task<Stream>> stream)
        {
            _stream = stream;
        }

        /// <summary>
        /// Nothing is cached in this stand-in (each load decodes its stream afresh), so the choice
        /// changes nothing.
        /// </summary>
        public TaskParameter WithCache(CacheType cacheType)
        {
            return this;
        }

        public TaskParameter Transform(IList<ITransformation> transformations)
        {
            _transformations = transformations;
            return this;
        }

        public Task<Stream> AsPNGStreamAsync()
        {
            return EncodeAsync(SKEncodedImageFormat.Png, 100);
        }

        public Task<Stream> AsJPGStreamAsync(int quality)
        {
            return EncodeAsync(SKEncodedImageFormat.Jpeg, quality);
        }

        /// <summary>
        /// The source stream is opened and closed inside each encode, so nothing is held here.
        /// </summary>
        public void Dispose()
        {
        }

        private async Task<Stream> EncodeAsync(SKEncodedImageFormat format, int quality)
        {
            SKBitmap bitmap;
            using (var source = await _stream(CancellationToken.None).ConfigureAwait(false))
            {
                bitmap = SKBitmap.Decode(source) ?? throw new InvalidDataException("The stream holds no image that can be decoded.");
            }

            // Each transformation also gets the size of the decoded image, which the crop measures
            // its window against (the crop screen lays its frame out on the unrotated photo).
            var originalSize = new SKSizeI(bitmap.Width, bitmap.Height);
            foreach (var transformation in _transformations)
            {
                var next = ((IBitmapTransformation)transformation).Transform(bitmap, originalSize);
                bitmap.Dispose();
                bitmap = next;
            }

            using (bitmap)
            using (var image = SKImage.FromBitmap(bitmap))
            using (var data = image.Encode(format, quality))
            {
                return new MemoryStream(data.ToArray());
            }
        }
    }
}
