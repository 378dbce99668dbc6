// Stand-in for FFImageLoading's ITransformation (not served here): a step applied to a decoded
// image, identified by its Key.
using SkiaSharp;

namespace FFImageLoading.Work
{
    /// <summary>
    /// An image transformation; Key names it together with its settings.
    /// </summary>
    public interface ITransformation
    {
        string Key { get; }
    }

    /// <summary>
    /// The pixel work of a transformation: returns a new bitmap made from <paramref name="source"/>.
    /// <paramref name="originalSize"/> is the size of the image as decoded, before any step.
    /// </summary>
    internal interface IBitmapTransformation
    {
        SKBitmap Transform(SKBitmap source, SKSizeI originalSize);
    }
}
