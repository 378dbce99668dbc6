using Renrador.Mobile.Core.Behaviors;
using Renrador.Mobile.Core.Converters;
using Renrador.Mobile.Core.CustomControls;
using Renrador.Mobile.Core.Pages.Base;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.Pages
{
    public partial class OrderAddItemPage : BackButtonBasePage
    {
        /// <summary>
        /// Builds the cell for one option row: a name-with-price label and a switch, followed by a
        /// separator line.
        /// </summary>
        private DataTemplate CreateOptionTemplate()
        {
            return new DataTemplate(() =>
            {
                var container = new StackLayout { Spacing = 0 };
                // Headless layout adds no renderer of its own for the outer stack.
                CompressedLayout.SetIsHeadless(container, true);

                var row = new StackLayout { Style = FindStyle("editRow") };

                var optionLabel = new Label();
                optionLabel.SetBinding(Label.TextProperty, new Binding("Option", converter: new OptionNameWithPriceConverter()));
                optionLabel.Style = FindStyle("label");
                row.Children.Add(optionLabel);

                var optionSwitch = new ColoredSwitch
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                // One-way binding, so flipping the switch never writes IsSelected back; the
                // selection changes only through the toggled command.
                optionSwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsSelected", BindingMode.OneWay));

                var toggledBehavior = new EventToCommandBehavior();
                toggledBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Toggled");
                // The binding source is the page, so the command comes from the page's ViewModel,
                // not from the option bound to this cell.
                toggledBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("ViewModel.OnOptionToggledCommandAsync", source: this));
                // Passes the cell's own binding context, the option item, as the command
                // parameter.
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
            // Page resources take precedence; otherwise the application resources are used, where
            // a missing key throws.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Style)value;
            return (Style)Application.Current.Resources[key];
        }
    }
}
