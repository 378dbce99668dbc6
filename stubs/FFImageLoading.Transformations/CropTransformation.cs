// Stand-in for FFImageLoading's CropTransformation (not served here): cuts out the window the crop
// screen's frame shows (CustomControls/ImageCropContainer.cs).
using System;
using System.Globalization;
using FFImageLoading.Work;
using SkiaSharp;

namespace FFImageLoading.Transformations
{
    /// <summary>
    /// Cuts a window of aspect CropWidthRatio:CropHeightRatio out of the image. At ZoomFactor 1 the
    /// window is the largest of that aspect that fits the decoded image, as the crop frame is laid
    /// over the fitted photo; a ZoomFactor of z makes it z times smaller. XOffset and YOffset move its
    /// centre from the image centre, in units of that zoom-1 window's width and height (the app's
    /// -CropXOffset / CropWidth / CropScale). Parts of the window outside the image are transparent.
    /// </summary>
    public class CropTransformation : ITransformation, IBitmapTransformation
    {
        public double XOffset { get; set; }

        public double YOffset { get; set; }

        public double CropWidthRatio { get; set; }

        public double CropHeightRatio { get; set; }

        public double ZoomFactor { get; set; }

        public string Key => string.Format(
            CultureInfo.InvariantCulture,
            "CropTransformation,xOffset={0},yOffset={1},cropWidthRatio={2},cropHeightRatio={3},zoomFactor={4}",
            XOffset,
            YOffset,
            CropWidthRatio,
            CropHeightRatio,
            ZoomFactor);

        SKBitmap IBitmapTransformation.Transform(SKBitmap source, SKSizeI originalSize)
        {
            // The frame is measured on the unrotated photo; a rotation before the crop grows the
            // canvas about the same centre, so the window stays centred on the current canvas.
            var ratio = CropWidthRatio / CropHeightRatio;
            var baseWidth = (double)originalSize.Width;
            var baseHeight = baseWidth / ratio;
            if (baseHeight > originalSize.Height)
            {
                baseHeight = originalSize.Height;
                baseWidth = baseHeight * ratio;
            }

            var width = baseWidth / ZoomFactor;
            var height = baseHeight / ZoomFactor;
            var centreX = source.Width / 2.0 + XOffset * baseWidth;
            var centreY = source.Height / 2.0 + YOffset * baseHeight;
            var left = (int)Math.Round(centreX - width / 2);
            var top = (int)Math.Round(centreY - height / 2);

            var result = new SKBitmap(Math.Max(1, (int)Math.Round(width)), Math.Max(1, (int)Math.Round(height)));
            using (var canvas = new SKCanvas(result))
            {
                canvas.Clear(SKColors.Transparent);
                canvas.DrawBitmap(source, -left, -top);
            }

            return result;
        }
    }
}
