/*
 * Pairs a source file with crop and rotation settings and derives the processed image from them.
 * GetTransformations turns the settings into an FFImageLoading transformation list, which also
 * feeds CompositeId, the output name and the choice between PNG and JPEG. GetImageStreamAsync
 * loads the source stream, applies the list with disk caching and encodes the result. On UWP this
 * runs on the main thread and returns its result through a TaskCompletionSource. Json.NET stores
 * the settings, with FileInfo going through FileInfoJsonConverter and the computed members
 * ignored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading;
using FFImageLoading.Cache;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using Newtonsoft.Json;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Json.Converters;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.Model
{
    public class TransformedFileInfo
    {
        public TransformedFileInfo(IFileInfo fileInfo)
        {
            UploadStatus = TransformedFileUploadStatus.NotUploaded;
            FileInfo = fileInfo;
        }

        public int Sorting { get; set; }
        public bool CropWithFields { get; set; }
        public double CropWidth { get; set; }
        public double CropHeight { get; set; }
        public double CropRotation { get; set; }
        public double CropScale { get; set; }
        public double CropXOffset { get; set; }
        public double CropYOffset { get; set; }
        public int Dpi { get; set; }
        public TransformedFileUploadStatus UploadStatus { get; set; }

        /// <summary>
        /// An interface cannot be deserialized directly, hence the converter.
        /// </summary>
        [JsonConverter(typeof(FileInfoJsonConverter))]
        public IFileInfo FileInfo { get; private set; }

        [JsonIgnore]
        public string CompositeId
        {
            get
            {
                var transformations = GetTransformations();
                // Only CropWithFields yields no transformations, and then the raw file id is used.
                // Otherwise the id is an MD5 of the file id plus each transformation key, so it
                // differs per crop.
                if (!transformations.Any()) return FileInfo.FileId;

                var transformationsKey = string.Join("", transformations.Select(s => s.Key));
                return (FileInfo.FileId + transformationsKey).GetMD5Hash();
            }
        }

        [JsonIgnore]
        public string FileName
        {
            get
            {
                if (!IsPng) return FileInfo.FileName;

                // PNG output swaps the extension and drops any directory part: "photo.jpg" rotated
                // by 90 becomes "photo.png".
                return Path.GetFileNameWithoutExtension(FileInfo.FileName) + ".png";
            }
        }

        [JsonIgnore]
        public bool IsPng => Path.GetExtension(FileInfo.FileName).ToLower() == ".png" || CropRotation > 0;

        public bool Equals(IFileInfo other)
        {
            // This matches the raw file id only when there are no transformations.
            return CompositeId == other.FileId;
        }

        public async Task<Stream> GetImageStreamAsync()
        {
            if (Device.RuntimePlatform == Device.UWP)
            {
                // BeginInvokeOnMainThread returns at once; the source carries the lambda's result
                // or exception back to the awaiting caller.
                var tcs = new TaskCompletionSource<Stream>();
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        using (var task = ImageService.Instance.LoadStream(cancelToken => FileInfo.GetImageStreamAsync()))
                        using (var taskWithTransforms = task.WithCache(CacheType.Disk).Transform(GetTransformations()))
                        {
                            if (IsPng)
                            {
                                tcs.SetResult(await taskWithTransforms.AsPNGStreamAsync());
                                // Returning here keeps SetResult from being called twice, which
                                // would throw.
                                return;
                            }

                            tcs.SetResult(await taskWithTransforms.AsJPGStreamAsync(80));
                        }
                    }
                    catch(Exception e)
                    {
                        tcs.SetException(e);
                    }
                });

                return await tcs.Task;
            }

            using (var task = ImageService.Instance.LoadStream(cancelToken => FileInfo.GetImageStreamAsync()))
            using (var taskWithTransforms = task.WithCache(CacheType.Disk).Transform(GetTransformations()))
            {
                if (IsPng) return await taskWithTransforms.AsPNGStreamAsync();

                return await taskWithTransforms.AsJPGStreamAsync(80);
            }
        }

        public List<ITransformation> GetTransformations()
        {
            if (CropWithFields)
            {
                return new List<ITransformation>();
            }

            var transformations = new List<ITransformation>();

            if (CropRotation > 0)
            {
                // Rotation is listed first so the crop works on the rotated image; only positive
                // angles rotate.
                transformations.Add(new RotateTransformation(Math.Abs(CropRotation)));
            }

            // Offsets become ratios of the crop size, divided by the scale and negated: XOffset
            // -50, width 500 and scale 2 give 0.05. A zero size or scale gives infinite or NaN
            // values.
            transformations.Add(new CropTransformation()
            {
                XOffset = CropXOffset / CropWidth / CropScale * -1,
                YOffset = CropYOffset / CropHeight / CropScale * -1,
                CropWidthRatio = CropWidth,
                CropHeightRatio = CropHeight,
                ZoomFactor = CropScale
            });

            return transformations;
        }
    }
}
