// Stand-in for FFImageLoading's RotateTransformation (not served here): turns the image clockwise
// about its centre, as Forms' View.Rotation turns it on the crop screen.
using System;
using System.Globalization;
using FFImageLoading.Work;
using SkiaSharp;

namespace FFImageLoading.Transformations
{
    /// <summary>
    /// Rotates the image clockwise by the given degrees; the canvas grows to hold the whole turned
    /// image and the corners it uncovers are transparent.
    /// </summary>
    public class RotateTransformation : ITransformation, IBitmapTransformation
    {
        private readonly double _degrees;

        public RotateTransformation(double degrees)
        {
            _degrees = degrees;
        }

        public string Key => "RotateTransformation,degrees=" + _degrees.ToString(CultureInfo.InvariantCulture);

        SKBitmap IBitmapTransformation.Transform(SKBitmap source, SKSizeI originalSize)
        {
            var radians = _degrees * Math.PI / 180;
            var cos = Math.Abs(Math.Cos(radians));
            var sin = Math.Abs(Math.Sin(radians));
            var width = (int)Math.Round(source.Width * cos + source.Height * sin);
            var height = (int)Math.Round(source.Width * sin + source.Height * cos);

            var result = new SKBitmap(width, height);
            using (var canvas = new SKCanvas(result))
            using (var paint = new SKPaint { FilterQuality = SKFilterQuality.High, IsAntialias = true })
            {
                canvas.Clear(SKColors.Transparent);
                canvas.Translate(width / 2f, height / 2f);
                canvas.RotateDegrees((float)_degrees);
                canvas.Translate(-source.Width / 2f, -source.Height / 2f);
                canvas.DrawBitmap(source, 0, 0, paint);
            }

            return result;
        }
    }
}
