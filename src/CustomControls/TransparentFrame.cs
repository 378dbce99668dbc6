using Xamarin.Forms;

namespace Renrador.Mobile.Core.CustomControls
{
    /// <summary>
    /// A Frame that draws only its outline, such as the crop frame over the photo; the platform
    /// renderer keeps its inside transparent.
    /// </summary>
    public class TransparentFrame : Frame
    {
    }
}
