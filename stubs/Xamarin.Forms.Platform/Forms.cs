// Stand-in for the phone's Xamarin.Forms platform (the Forms.Init a phone head calls; the phone is not
// on these machines): puts headless platform services, a phone's screen and idiom, and the system styles
// in place, and lets WebViews and ScrollViews of a loaded application do their platform part.
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    /// <summary>
    /// Start of the headless Forms platform: call <see cref="Init"/> before any Forms object is created,
    /// then <see cref="LoadApplication"/> with the app, as a phone head does.
    /// </summary>
    public static class Forms
    {
        private static readonly ConditionalWeakTable<Element, object> _attached = new ConditionalWeakTable<Element, object>();

        /// <summary>
        /// Sets Device.PlatformServices (main-thread actions run inline on the caller), Device.Info (a
        /// portrait phone screen), the Phone idiom and the system styles that Application reads.
        /// </summary>
        public static void Init()
        {
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResourcesProvider());
        }

        /// <summary>
        /// Attaches the platform part to every WebView and ScrollView in the application's tree, now and
        /// as pages are added, and starts the application (its OnStart runs).
        /// </summary>
        public static void LoadApplication(Application application)
        {
            application.DescendantAdded += (sender, e) => Attach(e.Element);
            application.ModalPushed += (sender, e) => AttachTree(e.Modal);
            AttachTree(application);
            application.SendStart();
        }

        /// <summary>
        /// The platform part of a WebView of the application: the page it shows and its links.
        /// </summary>
        public static WebViewLoader WebPage(WebView webView) => _attached.TryGetValue(webView, out var loader) ? (WebViewLoader)loader : null;

        private static void AttachTree(Element root)
        {
            Attach(root);
            foreach (var element in ((IElementController)root).Descendants())
            {
                Attach(element);
            }
        }

        private static void Attach(Element element)
        {
            if (!(element is WebView || element is ScrollView) || _attached.TryGetValue(element, out _))
            {
                return;
            }
            if (element is WebView webView)
            {
                _attached.Add(element, new WebViewLoader(webView));
            }
            else
            {
                _attached.Add(element, null);
                ((IScrollViewController)element).ScrollToRequested += OnScrollToRequested;
            }
        }

        /// <summary>
        /// Does what a ScrollView renderer does when asked to scroll: sets the position and reports the
        /// scroll finished, so that ScrollToAsync completes.
        /// </summary>
        private static void OnScrollToRequested(object sender, ScrollToRequestedEventArgs e)
        {
            var controller = (IScrollViewController)sender;
            var position = e.Mode == ScrollToMode.Element
                ? controller.GetScrollPositionForElement((VisualElement)e.Element, e.Position)
                : new Point(e.ScrollX, e.ScrollY);
            controller.SetScrolledPosition(position.X, position.Y);
            controller.SendScrollFinished();
        }
    }
}
