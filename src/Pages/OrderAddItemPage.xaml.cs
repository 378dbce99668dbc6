/*
 * Builds the rows of two lists in code (options and discounts), each with a label, a switch and a
 * separator, and scrolls to either list when the view model raises its scroll events. Every switch
 * toggle is sent to the view model's command together with the row's item, while the switch's
 * state only follows the item's IsSelected. Handlers are attached in OnAppearing and detached in
 * OnDisappearing, so they stay attached only while the page is shown. Styles are looked up in the
 * page's resources first, then in the application's.
 */
using System;
using System.Threading.Tasks;
using Renrador.Mobile.Core.Behaviors;
using Renrador.Mobile.Core.Converters;
using Renrador.Mobile.Core.CustomControls;
using Renrador.Mobile.Core.Pages.Base;
using Renrador.Mobile.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renrador.Mobile.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderAddItemPage : BackButtonBasePage
    {
        public OrderAddItemPage()
        {
            InitializeComponent();
            // Each call builds its own DataTemplate, so the two lists share the same row layout
            // but not the same template object.
            optionsList.ItemTemplate = CreateOptionTemplate();
            discountList.ItemTemplate = CreateOptionTemplate();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (ViewModel is OrderAddItemViewModel viewModel)
            {
                // Paired with the removal in OnDisappearing, so showing the page again does not
                // add a second handler.
                viewModel.ScrollToOptionEvent += ScrollToOptionEvent;
                viewModel.ScrollToDiscountEvent += ScrollToDiscountEvent;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (ViewModel is OrderAddItemViewModel viewModel)
            {
                viewModel.ScrollToOptionEvent -= ScrollToOptionEvent;
                viewModel.ScrollToDiscountEvent -= ScrollToDiscountEvent;
            }
        }

        public async void ScrollToOptionEvent(object sender, EventArgs e)
        {
            // The view model raising the event does not wait for this 100 ms delay or for the
            // scroll to finish.
            await Task.Delay(100);
            await scrollView.ScrollToAsync(optionsList, ScrollToPosition.Start, true);
        }

        public async void ScrollToDiscountEvent(object sender, EventArgs e)
        {
            await Task.Delay(100);
            await scrollView.ScrollToAsync(discountList, ScrollToPosition.Start, true);
        }

        private DataTemplate CreateOptionTemplate()
        {
            return new DataTemplate(() =>
            {
                var container = new StackLayout { Spacing = 0 };
                // Only the container's children are rendered natively, not the StackLayout itself.
                CompressedLayout.SetIsHeadless(container, true);

                var row = new StackLayout { Style = FindStyle("editRow") };

                var optionLabel = new Label();
                optionLabel.SetBinding(Label.TextProperty, new Binding("Option", converter: new OptionNameWithPriceConverter()));
                optionLabel.Style = FindStyle("label");

                var requiredTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("Option.IsRequired"),
                    Value = "True"
                };
                requiredTrigger.Setters.Add(new Setter { Property = VisualElement.StyleProperty, Value = FindStyle("requiredLabel") });
                optionLabel.Triggers.Add(requiredTrigger);

                // Added after the required trigger, this sets the plain label style when the row
                // is selected, so a selected required option loses the required style.
                var selectedTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "True"
                };
                selectedTrigger.Setters.Add(new Setter { Property = VisualElement.StyleProperty, Value = FindStyle("label") });
                optionLabel.Triggers.Add(selectedTrigger);

                row.Children.Add(optionLabel);

                var optionSwitch = new ColoredSwitch
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                // OneWay: the switch shows IsSelected but never writes it back, so the change goes
                // only through the toggle command below.
                optionSwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsSelected", BindingMode.OneWay));

                var toggledBehavior = new EventToCommandBehavior();
                toggledBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Toggled");
                // The row's binding context is the list item, so the page is set as the source to
                // reach its ViewModel; the "." parameter passes the row item itself.
                toggledBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("ViewModel.OnOptionToggledCommandAsync", source: this));
                toggledBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding("."));
                optionSwitch.Behaviors.Add(toggledBehavior);

                row.Children.Add(optionSwitch);
                container.Children.Add(row);

                var separator = new BoxView { Style = FindStyle("separatorMargin") };
                container.Children.Add(separator);

                return new ViewCell { View = container };
            });
        }

        private Style FindStyle(string key)
        {
            // A missing key in both dictionaries throws when the application dictionary is read,
            // and a value that is not a Style fails the cast.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Style)value;
            return (Style)Application.Current.Resources[key];
        }
    }
}
