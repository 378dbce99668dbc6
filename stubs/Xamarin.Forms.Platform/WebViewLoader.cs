// Stand-in for the phone's WebView renderer (not on these machines): loads a WebView's Source over HTTP,
// keeps the page it got, follows its links, and raises Navigating/Navigated as the renderer does. There is no JavaScript engine: with no renderer
// answering, WebView.EvaluateJavaScriptAsync returns null.
using System;
using System.Net.Http;

namespace Xamarin.Forms
{
    /// <summary>
    /// Loads the Source of one WebView each time it is set: Navigating (cancellable) for the URL and for
    /// each redirect, then Navigated with the final URL, Success for a 2xx answer, else Failure. The
    /// first Navigating is raised while Source is set; later events come from the load's pool thread,
    /// which the headless platform counts as the main thread.
    /// </summary>
    public class WebViewLoader : IWebViewDelegate
    {
        private const int MaxRedirects = 10;

        private readonly WebView _webView;

        /// <summary>
        /// The address and HTML of the page last loaded; null until one has loaded.
        /// </summary>
        public string Url { get; private set; }

        public string Html { get; private set; }

        public WebViewLoader(WebView webView)
        {
            _webView = webView;
            webView.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == WebView.SourceProperty.PropertyName)
                {
                    Load();
                }
            };
            Load();
        }

        private void Load() => _webView.Source?.Load(this);

        /// <summary>
        /// A tap on a link of the page: its address, taken relative to the page's, is loaded.
        /// </summary>
        public void Follow(string href) => LoadUrl(new Uri(new Uri(Url), href).AbsoluteUri);

        public void LoadHtml(string html, string baseUrl)
        {
            var source = _webView.Source;
            var url = baseUrl ?? "about:blank";
            if (SendNavigating(source, url))
            {
                (Url, Html) = (url, html);
                _webView.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, WebNavigationResult.Success));
            }
        }

        public async void LoadUrl(string url)
        {
            var source = _webView.Source;
            var result = WebNavigationResult.Failure;
            var uri = Uri.TryCreate(url, UriKind.Absolute, out var parsed) ? parsed : null;
            for (var redirects = 0; redirects <= MaxRedirects; redirects++)
            {
                if (!SendNavigating(source, url))
                {
                    return;
                }
                HttpResponseMessage response;
                try
                {
                    response = await PlatformServices.Http.GetAsync(uri).ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // An unreachable, malformed or non-HTTP URL is a failed navigation.
                    break;
                }
                using (response)
                {
                    var status = (int)response.StatusCode;
                    if (status >= 300 && status < 400 && response.Headers.Location != null)
                    {
                        uri = new Uri(uri, response.Headers.Location);
                        url = uri.OriginalString;
                        continue;
                    }
                    result = response.IsSuccessStatusCode ? WebNavigationResult.Success : WebNavigationResult.Failure;
                    (Url, Html) = (url, await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                    break;
                }
            }
            _webView.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, result));
        }

        /// <summary>
        /// Raises Navigating; false when a handler cancelled the navigation.
        /// </summary>
        private bool SendNavigating(WebViewSource source, string url)
        {
            var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
            _webView.SendNavigating(args);
            return !args.Cancel;
        }
    }
}
