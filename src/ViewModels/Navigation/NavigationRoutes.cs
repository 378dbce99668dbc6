using MvvmCross.Core.Navigation;
using Renrador.Mobile.Core.ViewModels;
using Renrador.Mobile.Core.ViewModels.Navigation;

// The app's links: the price links it publishes (ServerDataHolder.PopulateDeepLinkSearch) open their
// screens through the view models' Init(...), whose arguments are the named groups; the about,
// deliveries and order pages open in the in-app browser. Only the path is matched, as the site's
// address is a setting.
[assembly: MvxNavigation(typeof(PrintTypeSelectorViewModel), @"^https?://[^/]+/(?<countryCode>[a-z]{2})/(?<languageCode>[a-z]{2})/prices/(?<categoryId>\d+)$")]
[assembly: MvxNavigation(typeof(PriceSelectorViewModel), @"^https?://[^/]+/(?<countryCode>[a-z]{2})/(?<languageCode>[a-z]{2})/prices/(?<categoryId>\d+)/printtypes/(?<printTypeId>\d+)$")]
[assembly: MvxNavigation(typeof(ProductInfoViewModel), @"^https?://[^/]+/(?<countryCode>[a-z]{2})/(?<languageCode>[a-z]{2})/prices/(?<categoryId>\d+)/printtypes/(?<printTypeId>\d+)/products/(?<productId>\d+)$")]
[assembly: MvxNavigation(typeof(WebBrowserNavigationFacade), @"^https?://[^/]+/[a-z]{2}/[a-z]{2}/(about|deliveries)$")]
[assembly: MvxNavigation(typeof(WebBrowserNavigationFacade), @"^https?://[^/]+/[a-z]{2}/[a-z]{2}/orders/(?<orderId>\d+)/(?<userId>[^/]+)$")]
