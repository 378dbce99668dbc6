// Stand-in for PanCardView's ParentScrollView (not served here): the scroll view that hosts a
// carousel; a plain Forms ScrollView here.
using Xamarin.Forms;

namespace PanCardView.Controls
{
    /// <summary>
    /// A ScrollView that holds a carousel.
    /// </summary>
    public class ParentScrollView : ScrollView
    {
    }
}
