// Stand-in for PanCardView's IndicatorsControl (not served here): the page dots of a carousel, a
// plain view here.
using Xamarin.Forms;

namespace PanCardView.Controls
{
    /// <summary>
    /// The carousel's position indicator; draws nothing off a phone.
    /// </summary>
    public class IndicatorsControl : View
    {
    }
}
