// Stand-in for MvvmCross.Forms 5.7 (not served here): the page and list bases, the presentation
// attributes, and the presenter that the navigation service hands each view model to. The presenter
// finds XxxPage for XxxViewModel, places it by the page's attribute, closes pages on hints and,
// in place of the phone's screen, tells pages when they appear and disappear.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.ViewModels.Hints;
using MvvmCross.Forms.Views.Attributes;
using Xamarin.Forms;

#pragma warning disable CS0618 // MasterDetailPage is obsolete in Forms 5, but the app's root page is one.

namespace MvvmCross.Forms.Views.Attributes
{
    /// <summary>
    /// How a page is presented.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxPagePresentationAttribute : Attribute
    {
        public bool WrapInNavigationPage { get; set; } = true;

        public bool NoHistory { get; set; }

        public bool Animated { get; set; } = true;

        public string Title { get; set; }

        public string Icon { get; set; }
    }

    /// <summary>
    /// Where a page goes in the app's MasterDetailPage.
    /// </summary>
    public enum MasterDetailPosition
    {
        Root,
        Master,
        Detail
    }

    /// <summary>
    /// Presents the page as the MasterDetailPage root, its Master, or its Detail.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxMasterDetailPagePresentationAttribute : MvxPagePresentationAttribute
    {
        public MvxMasterDetailPagePresentationAttribute(MasterDetailPosition position = MasterDetailPosition.Detail)
        {
            Position = position;
        }

        public MasterDetailPosition Position { get; }
    }

    /// <summary>
    /// Presents the page modally.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxModalPresentationAttribute : MvxPagePresentationAttribute
    {
    }
}

namespace MvvmCross.Forms.Views
{
    /// <summary>
    /// ContentPage whose BindingContext is its view model; appearing and disappearing are passed
    /// on to it.
    /// </summary>
    public class MvxContentPage : ContentPage
    {
        public IMvxViewModel ViewModel
        {
            get => BindingContext as IMvxViewModel;
            set => BindingContext = value;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            OnPropertyChanged(nameof(ViewModel));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel?.ViewAppearing();
            ViewModel?.ViewAppeared();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel?.ViewDisappearing();
            ViewModel?.ViewDisappeared();
        }
    }

    /// <summary>
    /// MasterDetailPage whose BindingContext is its view model; appearing and disappearing are
    /// passed on to it.
    /// </summary>
    public class MvxMasterDetailPage : MasterDetailPage
    {
        public IMvxViewModel ViewModel
        {
            get => BindingContext as IMvxViewModel;
            set => BindingContext = value;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            OnPropertyChanged(nameof(ViewModel));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel?.ViewAppearing();
            ViewModel?.ViewAppeared();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel?.ViewDisappearing();
            ViewModel?.ViewDisappeared();
        }
    }

    /// <summary>
    /// The MvvmCross ListView.
    /// </summary>
    public class MvxListView : ListView
    {
        public MvxListView()
        {
        }

        public MvxListView(ListViewCachingStrategy cachingStrategy)
            : base(cachingStrategy)
        {
        }
    }
}

namespace MvvmCross.Forms
{
    /// <summary>
    /// Puts view models' pages on the Forms application's screen.
    /// </summary>
    internal class MvxFormsPagePresenter
    {
        // Forms takes a Master page only with a non-empty title.
        private const string MasterTitle = "Menu";

        private readonly Application _application;
        private readonly HashSet<Page> _closing = new HashSet<Page>();
        private List<Page> _visible = new List<Page>();

        public MvxFormsPagePresenter(Application application)
        {
            _application = application;
            _application.ModalPopped += (sender, e) => OnPopped(e.Modal);
        }

        public event Action<Page> PagePresented;

        /// <summary>
        /// Root (or any MasterDetailPage) becomes MainPage, Master and Detail go into the root,
        /// modal pages are pushed modally, the rest are pushed on the Detail navigation stack (or
        /// on MainPage's, which is created when there is none).
        /// </summary>
        public async Task Show(IMvxViewModel viewModel)
        {
            var page = CreatePage(viewModel);
            var attribute = page.GetType().GetCustomAttribute<MvxPagePresentationAttribute>(true);
            var position = (attribute as MvxMasterDetailPagePresentationAttribute)?.Position;
            if (position == MasterDetailPosition.Root || page is MasterDetailPage)
            {
                // Forms takes a MasterDetailPage only with both parts set; placeholders hold them
                // until the Master and Detail view models are shown.
                if (page is MasterDetailPage root)
                {
                    root.Master = root.Master ?? new ContentPage { Title = MasterTitle };
                    root.Detail = root.Detail ?? new ContentPage();
                }

                _application.MainPage = page;
            }
            else if (position == MasterDetailPosition.Master)
            {
                if (string.IsNullOrEmpty(page.Title))
                {
                    page.Title = attribute.Title ?? MasterTitle;
                }

                RootMasterDetail().Master = page;
            }
            else if (position == MasterDetailPosition.Detail)
            {
                RootMasterDetail().Detail = Track(new NavigationPage(page));
            }
            else if (attribute is MvxModalPresentationAttribute)
            {
                await _application.MainPage.Navigation.PushModalAsync(page, attribute.Animated);
            }
            else if (DetailNavigation() is NavigationPage navigation)
            {
                await navigation.PushAsync(page, attribute?.Animated ?? true);
            }
            else if (_application.MainPage == null)
            {
                _application.MainPage = Track(new NavigationPage(page));
            }
            else
            {
                await _application.MainPage.Navigation.PushAsync(page);
            }

            UpdateVisiblePages();
            PagePresented?.Invoke(page);
        }

        public async void ChangePresentation(MvxPresentationHint hint)
        {
            if (hint is MvxClosePresentationHint close)
            {
                await Close(close.ViewModelToClose);
            }
            else if (hint is MvxPopToRootPresentationHint popToRoot)
            {
                await PopToRoot(popToRoot.Animated);
            }

            UpdateVisiblePages();
        }

        /// <summary>
        /// XxxPage for XxxViewModel in the view model's assembly, preferring the namespace with
        /// .ViewModels replaced by .Pages.
        /// </summary>
        private static Page CreatePage(IMvxViewModel viewModel)
        {
            var viewModelType = viewModel.GetType();
            var pageName = Regex.Replace(viewModelType.Name, "ViewModel$", "Page");
            var pageNamespace = viewModelType.Namespace?.Replace(".ViewModels", ".Pages");
            var pageType = viewModelType.Assembly.GetTypes()
                .Where(t => t.Name == pageName && typeof(Page).IsAssignableFrom(t) && !t.IsAbstract)
                .OrderBy(t => t.Namespace == pageNamespace ? 0 : 1)
                .FirstOrDefault();
            if (pageType == null)
            {
                throw new InvalidOperationException($"No page {pageNamespace}.{pageName} for {viewModelType.FullName}");
            }

            var page = (Page)Activator.CreateInstance(pageType);
            page.BindingContext = viewModel;
            return page;
        }

        /// <summary>
        /// A page closed by its view model keeps its awaited result; any other removal destroys the
        /// view model's view (cancelling an awaited result).
        /// </summary>
        private async Task Close(IMvxViewModel viewModel)
        {
            var modals = _application.MainPage.Navigation.ModalStack;
            var navigation = DetailNavigation();
            if (modals.LastOrDefault()?.BindingContext == viewModel)
            {
                _closing.Add(modals.Last());
                await _application.MainPage.Navigation.PopModalAsync();
            }
            else if (navigation?.Navigation.NavigationStack.FirstOrDefault(p => p.BindingContext == viewModel) is Page page)
            {
                _closing.Add(page);
                if (page == navigation.CurrentPage)
                {
                    await navigation.PopAsync();
                }
                else
                {
                    navigation.Navigation.RemovePage(page);
                }
            }

            _closing.Clear();
        }

        private async Task PopToRoot(bool animated)
        {
            while (_application.MainPage.Navigation.ModalStack.Count > 0)
            {
                await _application.MainPage.Navigation.PopModalAsync(animated);
            }

            var navigation = DetailNavigation();
            if (navigation != null)
            {
                var popped = navigation.Navigation.NavigationStack.Skip(1).ToList();
                await navigation.PopToRootAsync(animated);
                popped.ForEach(page => (page.BindingContext as IMvxViewModel)?.ViewDestroy());
            }
        }

        private MasterDetailPage RootMasterDetail()
        {
            return _application.MainPage as MasterDetailPage
                ?? throw new InvalidOperationException("Master and Detail pages need a MasterDetailPage as MainPage");
        }

        private NavigationPage DetailNavigation()
        {
            return _application.MainPage is MasterDetailPage masterDetail
                ? masterDetail.Detail as NavigationPage
                : _application.MainPage as NavigationPage;
        }

        private NavigationPage Track(NavigationPage navigation)
        {
            navigation.Popped += (sender, e) => OnPopped(e.Page);
            return navigation;
        }

        private void OnPopped(Page page)
        {
            UpdateVisiblePages();
            if (!_closing.Contains(page))
            {
                (page.BindingContext as IMvxViewModel)?.ViewDestroy();
            }
        }

        /// <summary>
        /// Does the screen's part: pages that left the screen disappear, pages now on it appear
        /// (the top modal page, else MainPage with its Master, Detail and current pages).
        /// </summary>
        private void UpdateVisiblePages()
        {
            var previous = _visible;
            var visible = new List<Page>();
            AddVisible(_application.MainPage?.Navigation.ModalStack.LastOrDefault() ?? _application.MainPage, visible);
            _visible = visible;
            foreach (var page in previous.Where(p => !visible.Contains(p)))
            {
                page.SendDisappearing();
            }

            // A page's appearing may present further pages; only those still on screen appear.
            foreach (var page in visible)
            {
                if (_visible.Contains(page))
                {
                    page.SendAppearing();
                }
            }
        }

        private static void AddVisible(Page page, List<Page> visible)
        {
            if (page == null)
            {
                return;
            }

            visible.Add(page);
            if (page is MasterDetailPage masterDetail)
            {
                AddVisible(masterDetail.Master, visible);
                AddVisible(masterDetail.Detail, visible);
            }
            else if (page is NavigationPage navigation)
            {
                AddVisible(navigation.CurrentPage, visible);
            }
        }
    }
}
