/*
 * Turns an incoming URL into a request that opens WebBrowserViewModel. The page URL and title go
 * into a bundle under the keys that view model reads in InitFromBundle. Known paths are rebuilt
 * from the configured base URLs and the current locale path and get a translated title. Any other
 * URL passes through unchanged with a fixed default title.
 */
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Services.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Renrador.Mobile.Core.ViewModels.Navigation
{
    public class WebBrowserNavigationFacade : IMvxNavigationFacade
    {
        private readonly ILocalizeService _localizeService;
        private readonly IAppSettings _appSettings;
        public WebBrowserNavigationFacade(ILocalizeService localizeService, IAppSettings appSettings)
        {
            _localizeService = localizeService;
            _appSettings = appSettings;
        }
        public Task<MvxViewModelRequest> BuildViewModelRequest(string url, IDictionary<string, string> currentParameters)
        {
            var title = "Renrador";
            // The checks run in this order, so a URL containing both "/about" and "/deliveries" is
            // treated as about. IndexOf > 0 requires the segment to appear after the first
            // character, which holds for any URL with a scheme and host.
            if (url.IndexOf("/about", System.StringComparison.InvariantCultureIgnoreCase) > 0)
            {
                title = _localizeService.Translate("AboutUs_DetailsBrowserTitle");

                url = $"{_appSettings.WebUrl}/{_localizeService.GetLocalePathString()}/about";
            }
            else if (url.IndexOf("/deliveries", System.StringComparison.InvariantCultureIgnoreCase) > 0)
            {
                title = _localizeService.Translate("DeliveryMethod_DetailsBrowserTitle");

                url = $"{_appSettings.WebUrl}/{_localizeService.GetLocalePathString()}/deliveries";
            }
            else if (url.IndexOf("/orders/", System.StringComparison.InvariantCultureIgnoreCase) > 0)
            {
                title = _localizeService.Translate("Master_OrderDetails");

                // Both keys must be present in currentParameters, because the indexer throws when
                // either is missing. This page is built from BackendApiUrl, not WebUrl.
                string orderId = currentParameters["orderId"];
                string userId = currentParameters["userId"];

                url = $"{_appSettings.BackendApiUrl}/{_localizeService.GetLocalePathString()}/orders/{orderId}/{userId}";
            }

            var pars = new Dictionary<string, string>
            {
                { WebBrowserViewModel.UrlBundleKey, url },
                { WebBrowserViewModel.TitleBundleKey, title }
            };

            return Task.FromResult(new MvxViewModelRequest(typeof(WebBrowserViewModel), new MvxBundle(pars), null));
        }
    }
}
