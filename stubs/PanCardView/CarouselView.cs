// Stand-in for PanCardView's CarouselView (not served here): a plain Forms layout that shows the
// current (first) item of ItemsSource through ItemTemplate, under the child views placed in it
// (ProductInfoPage puts an IndicatorsControl there). No swiping.
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace PanCardView
{
    /// <summary>
    /// A carousel without gestures: the view made from ItemTemplate for the first item of
    /// ItemsSource fills the layout, and the children given in XAML lie over it.
    /// </summary>
    public class CarouselView : AbsoluteLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselView), propertyChanged: OnItemsChanged);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselView), propertyChanged: OnItemsChanged);

        private View _currentView;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        private static void OnItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var carousel = (CarouselView)bindable;
            if (carousel._currentView != null)
            {
                carousel.Children.Remove(carousel._currentView);
                carousel._currentView = null;
            }

            var items = carousel.ItemsSource?.Cast<object>().ToList();
            if (carousel.ItemTemplate == null || items == null || items.Count == 0) return;

            carousel._currentView = (View)carousel.ItemTemplate.CreateContent();
            carousel._currentView.BindingContext = items[0];
            SetLayoutBounds(carousel._currentView, new Rectangle(0, 0, 1, 1));
            SetLayoutFlags(carousel._currentView, AbsoluteLayoutFlags.All);
            carousel.Children.Insert(0, carousel._currentView);
        }
    }
}
