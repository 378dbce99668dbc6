/*
 * Typed input for WebBrowserViewModel.Prepare: the page URL and title, an optional in-app URL
 * regex, and regex patterns whose captures are returned when a visited URL matches one of them.
 */
using System.Collections.Generic;

namespace Renrador.Mobile.Core.ViewModels.Navigation
{
    public static partial class ViewModelNavigation
    {
        public class WebBrowserViewModelParams
        {
            public string Url { get; set; }
            public string Title { get; set; }
            public string InAppUrl { get; set; }
            public List<string> InAppUrlSegments { get; set; }
        }
    }
}
