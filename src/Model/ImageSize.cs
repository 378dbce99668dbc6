/*
 * Holds an image width and height as unsigned integers, with no logic.
 */
namespace Renrador.Mobile.Core.Model
{
    public class ImageSize
    {
        public uint Width { get; set; }
        public uint Height { get; set; }
    }
}
