using Xamarin.Forms;

namespace Renrador.Mobile.Core.CustomControls
{
    /// <summary>
    /// A Switch in the app's colours; the platform renderer colours it.
    /// </summary>
    public class ColoredSwitch : Switch
    {
    }
}
