/*
 * Result returned by WebBrowserViewModel when a visited URL matches a segment pattern, mapping
 * capture group names to the captured text.
 */
using System.Collections.Generic;

namespace Renrador.Mobile.Core.ViewModels.Navigation
{
    public static partial class ViewModelNavigation
    {
        public class WebBrowserViewModelResult
        {
            public Dictionary<string, string> Values { get; set; }
        }
    }
}
