/*
 * Shows a web page inside the app and decides, for each navigation, whether it stays here.
 * Parameters arrive either typed through Prepare or as a bundle through InitFromBundle; both set
 * the URL, the title, the in-app URL regex and optional segment patterns. NavigatingCommand sends
 * any URL outside the in-app regex to the external browser and closes the screen. NavigatedCommand
 * injects a compact stylesheet into pages from the app's own hosts and clears IsBusy.
 * UrlChangedCommand matches visited URLs against the segment patterns and closes with their
 * captures as the result. The view must supply EvaluateJavascript before a page from those hosts
 * finishes loading.
 */
using Acr.UserDialogs;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using Renrador.Mobile.Core.CustomControls;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Renrador.Mobile.Core.ViewModels.Interfaces;
using static Renrador.Mobile.Core.ViewModels.Navigation.ViewModelNavigation;
using Xamarin;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.ViewModels
{
    public class WebBrowserViewModel : BaseViewModel<WebBrowserViewModelParams, WebBrowserViewModelResult>, IBackButtonViewModel

    {
        public const string UrlBundleKey = "Url";
        public const string TitleBundleKey = "Title";
        public const string InAppUrlStringBundleKey = "InAppUrl";
        public const string InAppUrlSegmentStringBundleKey = "InAppUrlSegment";
        /// <summary>
        /// Script run after a page loads; it appends a stylesheet link for the compact layout to
        /// the page head.
        /// </summary>
        public const string CompactViewJS = "var link = document.createElement('link'); " +
            "link.rel = 'stylesheet'; link.type = 'text/css';  link.href = '/src/assets/css/compact.css'; document.getElementsByTagName('head')[0].appendChild(link);";

        /// <summary>
        /// Each pattern exposes one named group: "id" takes the digits after "inapp:productid=",
        /// and "url" takes the word characters after "inapp:externalredirect=".
        /// </summary>
        public const string WebViewInAppProductIdIdInt = ".*inapp:productid=(?<id>\\d+).*$";
        public const string WebViewInAppExternalRedirectUrlStr = ".*inapp:externalredirect=(?<url>\\w+).*$";

        private readonly IMvxNavigationService _navigationService;
        private readonly IUserDialogs _userDialogs;
        private readonly ILocalizeService _localizeService;
        private readonly IAppSettings _appSettings;
        private readonly IDeviceInfo _deviceInfo;

        private string _url;
        private string _title;
        private Func<string, System.Threading.Tasks.Task<string>> _evaluateJavascript;
        private List<string> _inAppUrlSegments;

        /// <summary>
        /// Regex alternation of both base URLs, each escaped and anchored at the start, so only
        /// addresses that begin with one of them match.
        /// </summary>
        public string DefaultInAppUrl => "^" + Regex.Escape(_appSettings.WebUrl) + ".*$|^" + Regex.Escape(_appSettings.BackendApiUrl) + ".*$";

        private string _inAppUrl;

        /// <summary>
        /// Set when the first matching URL closes the screen with a result, so later URL changes
        /// cannot close it again.
        /// </summary>
        private bool _callOnceUrlChanged;

        public string Url
        {
            get { return _url; }
            set
            {
                if (string.Equals(_url, value, StringComparison.Ordinal)) { return; }
                _url = value;
                RaisePropertyChanged(() => Url);
            }
        }
        public string Title
        {
            get { return _title; }
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal)) { return; }
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }
        public Func<string, System.Threading.Tasks.Task<string>> EvaluateJavascript
        {
            get { return _evaluateJavascript; }
            set
            {
                if (Equals(_evaluateJavascript, value)) { return; }
                _evaluateJavascript = value;
                RaisePropertyChanged(() => EvaluateJavascript);
            }
        }

        public WebBrowserViewModel(IMvxNavigationService navigationService, ILocalizeService localizeService, IUserDialogs userDialogs, IAppSettings appSettings, IDeviceInfo deviceInfo)
        {
            _navigationService = navigationService;
            _userDialogs = userDialogs;
            _localizeService = localizeService;
            _appSettings = appSettings;
            _deviceInfo = deviceInfo;
        }

        public override void Start()
        {
            base.Start();
            // Stays true until NavigatedCommand reports a finished load.
            IsBusy = true;
        }

        public override void Prepare(WebBrowserViewModelParams parameter)
        {
            Url = parameter.Url;
            Title = parameter.Title;
            // A null InAppUrl falls back to the pattern built from both base URLs; a null segment
            // list means no URL change produces a result.
            _inAppUrl = parameter.InAppUrl ?? DefaultInAppUrl;
            _inAppUrlSegments = parameter.InAppUrlSegments;
        }

        protected override void InitFromBundle(IMvxBundle parameters)
        {
            // The default is set first, so an empty bundle still leaves a usable in-app pattern
            // while Url and Title stay unset. A non-empty bundle must contain both the Url and
            // Title keys, or the indexer throws.
            _inAppUrl = DefaultInAppUrl;

            if (parameters.Data.Count > 0)
            {
                Url = parameters.Data[UrlBundleKey];
                Title = parameters.Data[TitleBundleKey];

                if (parameters.Data.ContainsKey(InAppUrlStringBundleKey) && !string.IsNullOrEmpty(parameters.Data[InAppUrlStringBundleKey]))
                {
                    _inAppUrl = parameters.Data[InAppUrlStringBundleKey];
                }

                if (parameters.Data.ContainsKey(InAppUrlSegmentStringBundleKey) && !string.IsNullOrEmpty(parameters.Data[InAppUrlSegmentStringBundleKey]))
                {
                    // The bundle carries a single pattern, which is wrapped as a one-item list.
                    _inAppUrlSegments = new List<string> { parameters.Data[InAppUrlSegmentStringBundleKey] };
                }
            }

            base.InitFromBundle(parameters);
        }

        public override async void ViewAppearing()
        {
            base.ViewAppearing();

            // On Android 4.0 to 4.3 the page is opened with Browser.OpenAsync and this screen
            // closes right away.
            if (Device.RuntimePlatform == Device.Android 
                && _deviceInfo.VersionNumber.Major == 4
                && _deviceInfo.VersionNumber.Minor < 4)
            {
                await Browser.OpenAsync(Url);
                await Close();
            }
        }

        public ICommand NavigatingCommand => new MvxAsyncCommand<WebNavigatingEventArgs>(async args =>
        {
            IsBusy = true;

            // Any URL not matching the in-app pattern leaves the app instead of loading here, and
            // this screen closes.
            if (!Regex.IsMatch(args.Url, _inAppUrl))
            {
                args.Cancel = true;
                await Browser.OpenAsync(args.Url, BrowserLaunchType.External);
                await Close();
            }

            return;
        });
        
        public ICommand NavigatedCommand => new MvxAsyncCommand<WebNavigatedEventArgs>(async args =>
        {
            // The stylesheet is injected only when the loaded URL starts with WebUrl or
            // BackendApiUrl (index 0); other pages load as served. The comparison uses the
            // invariant culture and is case-sensitive.
            if (args.Url.IndexOf(_appSettings.WebUrl, StringComparison.InvariantCulture) == 0 || 
                args.Url.IndexOf(_appSettings.BackendApiUrl, StringComparison.InvariantCulture) == 0)
                 await EvaluateJavascript(CompactViewJS);            
            IsBusy = false;
        });

        public ICommand UrlChangedCommand => new MvxCommand<UrlChangedEventArgs>(arg =>
        {
            // Example: with the pattern "order/(?<id>\d+)" and a URL ending in "order/42", the
            // result holds "0" -> "order/42" and "id" -> "42", so the screen closes and returns
            // them.
            var inAppValues = GetInAppValues(arg.Url, _inAppUrlSegments);
            if (inAppValues.Values.Any() && !_callOnceUrlChanged)
            {
                _callOnceUrlChanged = true;
                Close(new WebBrowserViewModelResult { Values = inAppValues });
            }
        });

        /// <summary>
        /// Tries the patterns in list order and returns the captures of the first one that matches.
        /// Null or empty patterns are skipped, and a null list or no match gives an empty
        /// dictionary.
        /// </summary>
        public Dictionary<string, string> GetInAppValues(string url, List<string> inAppUrlSegments)
        {
            if (inAppUrlSegments == null)
            {
                return new Dictionary<string, string>();
            }

            foreach (string pattern in inAppUrlSegments)
            {
                if (!string.IsNullOrEmpty(pattern))
                {
                    Dictionary<string, string> match = MatchNamedCaptures(pattern, url);
                    if (match.Any())
                    {
                        return match;
                    }
                }
            }

            return new Dictionary<string, string>();
        }        

        /// <summary>
        /// Collects every group of the pattern that captured something, keyed by group name.
        /// GetGroupNames includes the whole-match group "0" and any numbered groups, so any
        /// successful match yields at least one entry, while a failed match yields none. Each call
        /// constructs a new Regex from the pattern.
        /// </summary>
        public static Dictionary<string, string> MatchNamedCaptures(string pattern, string input)
        {
            var reg = new Regex(pattern);
            var namedCaptures = new Dictionary<string, string>();
            GroupCollection gc = reg.Match(input).Groups;
            foreach (string groupName in reg.GetGroupNames())
            {
                if (gc[groupName].Captures.Count > 0)
                {
                    namedCaptures.Add(groupName, gc[groupName].Value);
                }
            }
            return namedCaptures;
        }
        
        public bool OnBackButtonPressed()
        {
            // Closes without a result and returns true.
            Close();
            return true;
        }
    }
}
