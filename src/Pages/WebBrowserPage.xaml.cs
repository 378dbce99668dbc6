using Renrador.Mobile.Core.CustomControls;
using Renrador.Mobile.Core.Pages.Base;
using Renrador.Mobile.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renrador.Mobile.Core.Pages
{
    /// <summary>
    /// Shows WebBrowserViewModel's Url in a WebView and hands the WebView's navigation to the view
    /// model: Navigating, the new address (UrlChanged) and Navigated; the view model runs its
    /// scripts through the WebView.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebBrowserPage : BackButtonBasePage
    {
        public WebBrowserPage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (ViewModel is WebBrowserViewModel viewModel)
            {
                viewModel.EvaluateJavascript = js => webView.EvaluateJavaScriptAsync(js);
            }
        }

        private void OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (ViewModel is WebBrowserViewModel viewModel)
            {
                viewModel.NavigatingCommand.Execute(e);
                viewModel.UrlChangedCommand.Execute(new UrlChangedEventArgs { Url = e.Url });
            }
        }

        private void OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            (ViewModel as WebBrowserViewModel)?.NavigatedCommand.Execute(e);
        }
    }
}
