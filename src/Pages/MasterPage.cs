/*
 * Builds the master (side) menu of a master-detail layout in code. It is a vertical list of
 * tappable rows, each with a translated label and a tinted icon, followed by a social and
 * app-store links section. The list sits in a horizontal root next to a thin vertical separator,
 * inside a ScrollView. Row visibility, the price text and every tap command are bindings resolved
 * against the page's BindingContext, so the view model must expose the named properties and
 * commands. Colors and styles come from GetResource and texts from Translate, while platform
 * checks choose the top padding and which store icons appear.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using MvvmCross.Forms.Views.Attributes;
using Renrador.Mobile.Core.Converters;
using Renrador.Mobile.Core.Pages.Base;
using Renrador.Mobile.Core.Resources;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.Pages
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Master)]
    public partial class MasterPage : BackButtonBasePage
    {
        public MasterPage()
        {
            // Builds the content in code (InitializeComponent below); there is no MasterPage.xaml.
            InitializeComponent();
        }

        /// <summary>
        /// Hex tint applied to every menu row icon through CreateTintedIcon.
        /// </summary>
        private const string IconTintColor = "#4b687f";
        /// <summary>
        /// Binding path shared by the social and store icons; the target URL travels as the tap's
        /// command parameter.
        /// </summary>
        private const string OpenUrlCommandPath = "CommonNavigation.OpenUrlCommand";

        /// <summary>
        /// Children are appended top to bottom, so each separator follows the row it closes and
        /// shares that row's visibility binding; a hidden row then leaves no stray line. Separators
        /// with a 25-unit top margin open the gaps between groups. The order-details row and its
        /// two separators are shown only while LastOrderId converts to true.
        /// </summary>
        private void InitializeComponent()
        {
            Title = Translate("Category_Title");
            Icon = "ic_menu_white.png";

            var menu = new StackLayout
            {
                BackgroundColor = (Color)GetResource("EnumBackgroundColor"),
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = GetMenuPadding()
            };

            var orderSectionSeparator = CreateSeparator();
            orderSectionSeparator.SetBinding(IsVisibleProperty, "IsShowOrderSection");
            menu.Children.Add(orderSectionSeparator);

            var totalPriceLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = (Color)GetResource("Accent")
            };
            totalPriceLabel.SetBinding(Label.TextProperty,
                new Binding("TotalPrice", converter: new PriceCalcConverter(), converterParameter: "Main_MakeOrder"));
            var makeOrderItem = CreateMenuItem(totalPriceLabel, "ic_shopping_cart.png", "CommonNavigation.MakeOrderCommand");
            makeOrderItem.SetBinding(IsVisibleProperty, "HasOrderItems");
            menu.Children.Add(makeOrderItem);

            var makeOrderSeparator = CreateSeparator();
            makeOrderSeparator.SetBinding(IsVisibleProperty, "HasOrderItems");
            menu.Children.Add(makeOrderSeparator);

            var addSouvenirItem = CreateMenuItem(CreateMenuLabel("PhotoList_AddAnotherSouvenir"), "ic_add_souvenir.png", "CommonNavigation.GoToCategorySelectorCommand");
            addSouvenirItem.SetBinding(IsVisibleProperty, "IsShowAddAnotherSouvenir");
            menu.Children.Add(addSouvenirItem);

            var addSouvenirSeparator = CreateSeparator();
            addSouvenirSeparator.SetBinding(IsVisibleProperty, "IsShowAddAnotherSouvenir");
            menu.Children.Add(addSouvenirSeparator);

            var aboutGroupSeparator = CreateSeparator();
            aboutGroupSeparator.Margin = new Thickness(0, 25, 0, 0);
            menu.Children.Add(aboutGroupSeparator);

            menu.Children.Add(CreateMenuItem(CreateMenuLabel("AboutUs_DetailsBrowserTitle"), "ic_stars.png", "CommonNavigation.OpenAboutUsPageCommand"));
            menu.Children.Add(CreateSeparator());

            menu.Children.Add(CreateMenuItem(CreateMenuLabel("DeliveryMethod_DetailsBrowserTitle"), "ic_local_shipping.png", "CommonNavigation.OpenDeliveriesPageCommand"));
            menu.Children.Add(CreateSeparator());

            var orderDetailsTopSeparator = CreateSeparator();
            orderDetailsTopSeparator.Margin = new Thickness(0, 25, 0, 0);
            orderDetailsTopSeparator.SetBinding(IsVisibleProperty, new Binding("LastOrderId", converter: new NullToFalseConverter()));
            menu.Children.Add(orderDetailsTopSeparator);

            var orderDetailsItem = CreateMenuItem(CreateMenuLabel("Master_OrderDetails"), "ic_favorite_border.png", "Master_OpenOrderDetailsCommand");
            orderDetailsItem.SetBinding(IsVisibleProperty, new Binding("LastOrderId", converter: new NullToFalseConverter()));
            menu.Children.Add(orderDetailsItem);

            var orderDetailsBottomSeparator = CreateSeparator();
            orderDetailsBottomSeparator.SetBinding(IsVisibleProperty, new Binding("LastOrderId", converter: new NullToFalseConverter()));
            menu.Children.Add(orderDetailsBottomSeparator);

            var supportGroupSeparator = CreateSeparator();
            supportGroupSeparator.Margin = new Thickness(0, 25, 0, 0);
            menu.Children.Add(supportGroupSeparator);

            var supportText = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 1
            };
            CompressedLayout.SetIsHeadless(supportText, true);
            supportText.Children.Add(new Label
            {
                Text = Translate("Master_WriteToSupport"),
                TextColor = (Color)GetResource("Accent")
            });
            supportText.Children.Add(new Label
            {
                Text = "support@shop.example",
                TextColor = (Color)GetResource("HyperlinkTextColor"),
                FontSize = 10
            });
            menu.Children.Add(CreateMenuItem(supportText, "ic_local_post_office.png", "WriteToSupportCommand"));
            menu.Children.Add(CreateSeparator());

            menu.Children.Add(CreateSocialSection());

            var root = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            CompressedLayout.SetIsHeadless(root, true);
            root.Children.Add(menu);

            var verticalSeparator = CreateSeparator("vseparator");
            verticalSeparator.WidthRequest = 2;
            root.Children.Add(verticalSeparator);

            Content = new ScrollView { Content = root };
        }

        /// <summary>
        /// EndAndExpand lets this section sink to the bottom of the menu when the menu has spare
        /// height.
        /// </summary>
        private View CreateSocialSection()
        {
            var section = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Spacing = 0
            };
            CompressedLayout.SetIsHeadless(section, true);
            section.Children.Add(CreateSeparator());

            var content = new StackLayout
            {
                BackgroundColor = (Color)GetResource("EnumItemBackgroundColor"),
                Padding = new Thickness(10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            content.Children.Add(new Label
            {
                Text = Translate("OrderCompleted_SocializeWithUs"),
                TextColor = (Color)GetResource("Highlight"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 0, 0, 10)
            });

            var links = new StackLayout { Orientation = StackOrientation.Horizontal };
            // The links row is made headless only on UWP and Android; on other platforms it keeps
            // its own layout.
            CompressedLayout.SetIsHeadless(links, Device.RuntimePlatform == Device.UWP || Device.RuntimePlatform == Device.Android);

            links.Children.Add(CreateLinkIcon("fb.png", "https://www.facebook.com/ExampleShop"));
            links.Children.Add(CreateLinkIcon("vk.png", "https://vk.com/ExampleShop"));
            links.Children.Add(CreateLinkIcon("insta.png", "https://www.instagram.com/ExampleShop"));
            links.Children.Add(CreateLinkIcon("twitter.png", "https://twitter.com/ExampleShop"));

            var storeSeparator = CreateSeparator("vseparator");
            // Hidden on iOS, where none of the three store icons below is visible, so there is
            // nothing to separate.
            storeSeparator.IsVisible = Device.RuntimePlatform != Device.iOS;
            links.Children.Add(storeSeparator);

            // Visibility per platform: on iOS all three are false; on Android the iOS and Windows
            // icons show; on UWP the iOS and Android icons show; on other platforms all three
            // show. The running platform's own store icon is never visible.
            links.Children.Add(CreateStoreIcon(
                Device.RuntimePlatform != Device.iOS,
                Device.RuntimePlatform == Device.iOS ? "" : "ios.png",
                "IosAppStoreUrl"));
            links.Children.Add(CreateStoreIcon(
                Device.RuntimePlatform != Device.Android && Device.RuntimePlatform != Device.iOS,
                Device.RuntimePlatform == Device.Android ? "" : "android.png",
                "AndroidGooglePlayUrl"));
            links.Children.Add(CreateStoreIcon(
                Device.RuntimePlatform != Device.UWP && Device.RuntimePlatform != Device.iOS,
                Device.RuntimePlatform == Device.UWP ? "" : "windows.png",
                "WindowsStoreUrl"));

            content.Children.Add(links);
            section.Children.Add(content);
            return section;
        }

        /// <summary>
        /// The padded outer panel carries the tap, so a tap anywhere in the row fires the command.
        /// The text argument may be any view, such as a single label or the two-label support
        /// block.
        /// </summary>
        private StackLayout CreateMenuItem(View text, string icon, string commandPath)
        {
            var item = new StackLayout
            {
                BackgroundColor = (Color)GetResource("EnumItemBackgroundColor"),
                Padding = new Thickness(10)
            };
            AddTap(item, commandPath);

            var row = new StackLayout { Orientation = StackOrientation.Horizontal };
            CompressedLayout.SetIsHeadless(row, true);
            row.Children.Add(text);
            // The icon's EndAndExpand pushes it to the right edge, opposite the start-aligned
            // text.
            row.Children.Add(CreateTintedIcon(icon));

            item.Children.Add(row);
            return item;
        }

        private Label CreateMenuLabel(string textKey)
        {
            return new Label
            {
                Text = Translate(textKey),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = (Color)GetResource("Accent")
            };
        }

        private static CachedImage CreateTintedIcon(string icon)
        {
            var image = new CachedImage
            {
                Source = icon,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // EnableSolidColor paints the icon's pixels in the tint color.
            image.Transformations.Add(new TintTransformation { HexColor = IconTintColor, EnableSolidColor = true });
            return image;
        }

        private static CachedImage CreateLinkIcon(string icon, string url)
        {
            var image = new CachedImage
            {
                Source = icon,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The URL is fixed when the icon is created.
            AddTap(image, OpenUrlCommandPath).CommandParameter = url;
            return image;
        }

        private static CachedImage CreateStoreIcon(bool isVisible, string icon, string urlPath)
        {
            var image = new CachedImage
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = isVisible,
                Source = ImageSource.FromFile(icon)
            };
            // Here the parameter is bound to the view-model property named by urlPath, so the
            // store URL comes from the view model.
            AddTap(image, OpenUrlCommandPath).SetBinding(TapGestureRecognizer.CommandParameterProperty, urlPath);
            return image;
        }

        private static TapGestureRecognizer AddTap(View view, string commandPath)
        {
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // The path has no explicit Source, so it resolves against the BindingContext the view
            // inherits from the page.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            view.GestureRecognizers.Add(tap);
            return tap;
        }

        /// <summary>
        /// Uses "separator" by default and "vseparator" for the vertical bars.
        /// </summary>
        private BoxView CreateSeparator(string styleKey = "separator")
        {
            return new BoxView { Style = (Style)GetResource(styleKey) };
        }

        private object GetResource(string key)
        {
            // Page-level resources take precedence; otherwise the key is read from the
            // application's dictionary.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private static string Translate(string key)
        {
            // Reuses the XAML translate markup extension from code.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        /// <summary>
        /// Top padding only: 75 on iOS, 25 on Android and UWP, and a zero Thickness elsewhere.
        /// </summary>
        private static Thickness GetMenuPadding()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return new Thickness(0, 75, 0, 0);
                case Device.Android:
                case Device.UWP:
                    return new Thickness(0, 25, 0, 0);
                default:
                    return default(Thickness);
            }
        }
    }
}
