// Stand-in for FFImageLoading's TintTransformation (not served here): recolours an image, used for
// the app's icons.
using System.Globalization;
using FFImageLoading.Work;
using SkiaSharp;

namespace FFImageLoading.Transformations
{
    /// <summary>
    /// Recolours the image with HexColor ("#rrggbb" or "#aarrggbb"). With EnableSolidColor every
    /// pixel takes the colour and keeps its own alpha; without it the colour is multiplied in.
    /// </summary>
    public class TintTransformation : ITransformation, IBitmapTransformation
    {
        public string HexColor { get; set; }

        public bool EnableSolidColor { get; set; }

        public string Key => string.Format(CultureInfo.InvariantCulture, "TintTransformation,hexColor={0},enableSolidColor={1}", HexColor, EnableSolidColor);

        SKBitmap IBitmapTransformation.Transform(SKBitmap source, SKSizeI originalSize)
        {
            var colour = SKColor.Parse(HexColor);
            var result = new SKBitmap(source.Width, source.Height);
            using (var canvas = new SKCanvas(result))
            using (var paint = new SKPaint { ColorFilter = SKColorFilter.CreateBlendMode(colour, EnableSolidColor ? SKBlendMode.SrcIn : SKBlendMode.Modulate) })
            {
                canvas.Clear(SKColors.Transparent);
                canvas.DrawBitmap(source, 0, 0, paint);
            }

            return result;
        }
    }
}
