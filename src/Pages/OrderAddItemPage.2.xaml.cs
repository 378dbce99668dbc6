using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Renrador.Mobile.Core.Behaviors;
using Renrador.Mobile.Core.Converters;
using Renrador.Mobile.Core.CustomControls;

namespace Renrador.Mobile.Core.Pages
{
    public partial class OrderAddItemPage : Renrador.Mobile.Core.Pages.Base.BackButtonBasePage
    {
        private sealed partial class hm
        {
            /// <summary>
            /// Builds one list row per option item: a label with name and price, a selection
            /// switch, then a separator. Each call creates a fresh cell and its own name scope.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                NameScope.SetNameScope(cell, new NameScope());

                var root = new StackLayout();
                root.SetValue(StackLayout.SpacingProperty, 0d);
                root.SetValue(CompressedLayout.IsHeadlessProperty, true);

                var row = new StackLayout();
                row.Style = (Style)FindResource("editRow");

                var label = new Label();
                label.SetBinding(Label.TextProperty, new Binding("Option", converter: new OptionNameWithPriceConverter()));
                label.Style = (Style)FindResource("label");

                var requiredTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("Option.IsRequired"),
                    Value = "True"
                };
                // When Option.IsRequired is true, the label takes the "requiredLabel" style in
                // place of its base style.
                requiredTrigger.Setters.Add(new Setter { Property = VisualElement.StyleProperty, Value = FindResource("requiredLabel") });
                label.Triggers.Add(requiredTrigger);

                var selectedTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "True"
                };
                // Added after the required trigger, so a selected required option goes back to the
                // plain "label" style.
                selectedTrigger.Setters.Add(new Setter { Property = VisualElement.StyleProperty, Value = FindResource("label") });
                label.Triggers.Add(selectedTrigger);

                row.Children.Add(label);

                var optionSwitch = new ColoredSwitch();
                // One-way binding: the switch never writes IsSelected itself. The toggle command
                // below is the only thing that reports a change.
                optionSwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsSelected", BindingMode.OneWay));
                optionSwitch.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                optionSwitch.SetValue(View.HorizontalOptionsProperty, LayoutOptions.EndAndExpand);

                var toggledBehavior = new EventToCommandBehavior();
                toggledBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Toggled");
                // The command lives on the page's view model, not on the row item, so its source
                // is the element named "ThePage".
                toggledBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("ViewModel.OnOptionToggledCommandAsync", source: FindReference("ThePage")));
                // Passes the whole row item, so the command knows which option was toggled.
                toggledBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding("."));
                optionSwitch.Behaviors.Add(toggledBehavior);

                row.Children.Add(optionSwitch);
                root.Children.Add(row);

                var separator = new BoxView();
                separator.Style = (Style)FindResource("separatorMargin");
                root.Children.Add(separator);

                cell.View = root;
                return cell;
            }

            private object FindResource(string key)
            {
                // Providers are searched in the order parentValues holds them. Only providers
                // whose resources have been created are checked, and the first match wins.
                foreach (var provider in parentValues.OfType<IResourcesProvider>())
                {
                    if (provider.IsResourcesCreated && provider.Resources.TryGetValue(key, out var value))
                        return value;
                }

                var application = Application.Current;
                if (application != null && application.Resources != null && application.Resources.TryGetValue(key, out var appValue))
                    return appValue;

                // A missing key fails while the cell is being built, rather than leaving the style
                // unset.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }

            private object FindReference(string name)
            {
                // Returns null when no parent element resolves the name.
                return parentValues
                    .OfType<Element>()
                    .Select(element => element.FindByName<object>(name))
                    .FirstOrDefault(found => found != null);
            }
        }
    }
}
