/*
 * Holds server-provided reference data behind task completion sources, so callers can await
 * version info, countries, products, deliveries and payment types before that data has arrived.
 * InitAsync must run first. Under a lock it fetches version info, throws if the server is
 * unreachable or this build is unsupported, picks the backend host, and starts the country fetch.
 * SwitchCountry then replaces the country-dependent sources and starts their fetches. Each getter
 * awaits whichever source is current when it is called. Switching country also refreshes the app's
 * registered deep links in the background, at most once per thirty days unless the country
 * actually changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform.Platform;
using Nito.AsyncEx;
using Polly;
using Renrador.Mobile.Core.Exceptions;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Repositories;
using Renrador.Mobile.Core.Swagger;
using Renrador.Mobile.Core.Services.Interfaces;

namespace Renrador.Mobile.Core.Services
{
    public class ServerDataHolder : IServerDataHolder
    {
        private readonly IAppSettings _appSettings;
        private readonly IAppManager _appManager;
        private readonly IDeviceInfo _deviceInfo;
        private readonly IMvxTrace _mvxTrace;
        private readonly ILocalizeService _localizeService;
        private readonly IProductsCachedRepository _productsCachedRepository;
        private readonly IDeliveriesCachedRepository _deliveriesCachedRepository;
        private readonly ITemporaryUsersSwaggerClient _usersSwaggerClient;
        private readonly IPaymentTypesSwaggerClient _paymentTypesCachedRepository;
        private readonly IVersionCachedRepository _versionCachedRepository;

        /// <summary>
        /// Country chosen by the last SwitchCountry call. It is null until the first call, which is
        /// how SwitchCountry tells a first init from a later switch.
        /// </summary>
        private CountryViewModel _initCountry;
        private readonly string _langInfo;

        /// <summary>
        /// Last user passed to CreateUpdateUserAsync, kept even if its post fails, and returned by
        /// GetCachedUserAsync.
        /// </summary>
        private UpdateUserViewModel _cachedUser;

        /// <summary>
        /// Serializes InitAsync so two concurrent calls cannot both complete the same version
        /// source, since a second SetResult on a completed source throws.
        /// </summary>
        private readonly AsyncLock _initMutex = new AsyncLock();

        /// <summary>
        /// Each source is created unfinished, so getters called early simply wait. InitAsync and
        /// SwitchCountry swap in fresh sources, and callers already awaiting keep the old task.
        /// </summary>
        private TaskCompletionSource<NormalizedProductsViewModel> _pricesTcs =
            new TaskCompletionSource<NormalizedProductsViewModel>();

        private TaskCompletionSource<List<DeliveryTypeViewModel>> _deliveriesTcs =
            new TaskCompletionSource<List<DeliveryTypeViewModel>>();

        private TaskCompletionSource<List<CountryViewModel>> _countriesTcs =
            new TaskCompletionSource<List<CountryViewModel>>();

        private TaskCompletionSource<List<PaymentTypeViewModel>> _paymentTypesTcs =
            new TaskCompletionSource<List<PaymentTypeViewModel>>();

        private TaskCompletionSource<VersionInfoViewModel> _versionInfoTcs = new TaskCompletionSource<VersionInfoViewModel>();

        public ServerDataHolder(
            IAppSettings appSettings, 
            IAppManager appManager,  
            ILocalizeService localizeService,
            IDeviceInfo deviceInfo,
            IMvxTrace mvxTrace,
            ITemporaryUsersSwaggerClient usersSwaggerClient,
            IProductsCachedRepository productsCachedRepository,
            IDeliveriesCachedRepository deliveriesCachedRepository,
            IPaymentTypesCachedRepository paymentTypesCachedRepository,
            IVersionCachedRepository versionCachedRepository)
        {
            _appSettings = appSettings;
            _appManager = appManager;

            _localizeService = localizeService;
            _deviceInfo = deviceInfo;

            _mvxTrace = mvxTrace;

            _productsCachedRepository = productsCachedRepository;
            _deliveriesCachedRepository = deliveriesCachedRepository;
            _usersSwaggerClient = usersSwaggerClient;
            _paymentTypesCachedRepository = paymentTypesCachedRepository;
            _versionCachedRepository = versionCachedRepository;

            // The language code is captured once here, upper-cased, so later culture changes do
            // not reach users posted by CreateUpdateUserAsync.
            _langInfo = _localizeService.CurrentCultureInfo.TwoLetterISOLanguageName.ToUpper();
        }

        public async Task InitAsync()
        {
            using (await _initMutex.LockAsync())
            {
                // A pending source has status WaitingForActivation and is kept, so anyone already
                // awaiting it receives this run's result. A completed or faulted source is
                // replaced for the new run.
                if (_countriesTcs.Task.Status != TaskStatus.WaitingForActivation)
                {
                    _countriesTcs = new TaskCompletionSource<List<CountryViewModel>>();
                }

                if (_versionInfoTcs.Task.Status != TaskStatus.WaitingForActivation)
                {
                    _versionInfoTcs = new TaskCompletionSource<VersionInfoViewModel>();
                }

                // Version info is fetched through the basic retry helper, and a null result is
                // treated as no connection.
                var info = await TaskRetryExtensions
                    .ToFunc<Task<VersionInfoViewModel>>(_versionCachedRepository.GetAsync)
                    .OperationWithBasicRetryAsync();

                // Throwing here leaves _versionInfoTcs pending, so GetVersionInfoAsync keeps
                // waiting until a later InitAsync succeeds and completes that same source.
                if (info == null)
                {
                    throw new ConnectionIssueException();
                }

                // An unsupported build fails with the store address for its platform, for example
                // IosAppStoreUrl when Platform is "iOS". The web download page remains for
                // "Unsupported" or any unrecognised platform.
                if (!info.IsSupported)
                {
                    var url = _appSettings.WebUrl + "/download";
                    switch (_deviceInfo.Platform)
                    {
                        case "Android":
                            url = info.AndroidGooglePlayUrl;
                            break;
                        case "iOS":
                            url = info.IosAppStoreUrl;
                            break;
                        case "UWP":
                            url = info.WindowsStoreUrl;
                            break;
                        case "Unsupported":
                            break;
                    }

                    throw new NotSupportedAPIException(url);
                }

                // The lowest Priority wins, so hosts with priorities 2 and 1 give the priority 1
                // host. An empty list leaves BackendApiUrl unchanged.
                var host = info.HostList.OrderBy(o => o.Priority).FirstOrDefault();

                if (host != null)
                {
                    _appSettings.BackendApiUrl = host.Host;
                }

                // Completed only after BackendApiUrl is updated, so awaiters of
                // GetVersionInfoAsync see the chosen host.
                _versionInfoTcs.SetResult(info);

                // The country fetch is started but not awaited, so InitAsync returns once version
                // info is set. GetDeliveryCountriesAsync awaits _countriesTcs for the result.
                TaskRetryExtensions
                    .ToFunc<Task<List<CountryViewModel>>>(_deliveriesCachedRepository.CountriesGetAsync)
                    .OperationWithBasicRetryAsync()
                    .ContinueInCompletionSource(_countriesTcs);
            }
        }

        /// <summary>
        /// Fires an uncached version request with retries and discards both the task and its
        /// result.
        /// </summary>
        public void PingServer()
        {
            TaskRetryExtensions
                .ToFunc<Task<VersionInfoViewModel>>(_versionCachedRepository.NotCachedGetAsync)
                .OperationWithBasicRetryAsync();
        }


        /// <summary>
        /// Stays pending until an InitAsync run completes version info.
        /// </summary>
        public Task<VersionInfoViewModel> GetVersionInfoAsync()
        {
            return _versionInfoTcs.Task;
        }

        public async Task<CountryViewModel> GetDeliveryCountryAsync()
        {
            // After SwitchCountry, the chosen country is returned without touching the country
            // list.
            if (_initCountry != null)
            {
                return _initCountry;
            }

            var countries = await GetDeliveryCountriesAsync();

            // The saved selection comes first, else the device region. Matching ignores case, so
            // region "de" finds country code "DE".
            var userCountry = _appSettings.SelectedCountryCode ?? _localizeService.CurrentRegionInfo.TwoLetterISORegionName;
            var currentCountry = countries.FirstOrDefault(f => f.Code.ToUpper() == userCountry.ToUpper());

            // Falls back to the default country. Single throws if the list holds no entry, or more
            // than one, with that code.
            return currentCountry ?? countries.Single(s => s.Code.ToUpper() == _appSettings.DefaultCountryCode.ToUpper());
        }

        public void SwitchCountry(CountryViewModel country)
        {
            // Choosing the current country again is a no-op, so sources and deep links are not
            // rebuilt.
            if (_initCountry != null && country != null && _initCountry.Code == country.Code)
            {
                return;
            }

            // not a first init
            if (_initCountry != null)
            {
                // MinValue is never later than now, so PopulateDeepLinkSearch rebuilds links for
                // the new country. On the first init the stored timestamp is kept.
                _appSettings.LatestDeepLinksUpdate = DateTime.MinValue;
            }

            if (_localizeService.CurrentRegionInfo.TwoLetterISORegionName != country.Code)
            {
                _localizeService.CurrentRegionInfo = new RegionInfo(country.Code);
            }

            // Fresh sources are swapped in before the fetches are chained, so getters called from
            // now on wait for the new country's data.
            _pricesTcs = new TaskCompletionSource<NormalizedProductsViewModel>();
            _deliveriesTcs = new TaskCompletionSource<List<DeliveryTypeViewModel>>();
            _paymentTypesTcs = new TaskCompletionSource<List<PaymentTypeViewModel>>();

            _initCountry = country;
            _appSettings.SelectedCountryCode = country.Code;

            // Each fetch reads the region set above, is retried, and has its outcome passed into
            // the matching new source.
            var taskPrices = TaskRetryExtensions
                .ToFunc(() => _productsCachedRepository.ByCountryCodeGetAsync(_localizeService.CurrentRegionInfo.TwoLetterISORegionName))
                .OperationWithBasicRetryAsync();

            var taskDeliveries = TaskRetryExtensions
                .ToFunc(() => _deliveriesCachedRepository.ByCountryCodeGetAsync(_localizeService.CurrentRegionInfo.TwoLetterISORegionName))
                .OperationWithBasicRetryAsync();

            var taskPaymentTypes = TaskRetryExtensions
                .ToFunc(() => _paymentTypesCachedRepository.ByCountryCodeGetAsync(_localizeService.CurrentRegionInfo.TwoLetterISORegionName))
                .OperationWithBasicRetryAsync();

            taskPrices.ContinueInCompletionSource(_pricesTcs);
            taskDeliveries.ContinueInCompletionSource(_deliveriesTcs);
            taskPaymentTypes.ContinueInCompletionSource(_paymentTypesTcs);

            // Runs in the background as async void, and SwitchCountry does not wait for it.
            PopulateDeepLinkSearch();
        }

        /// <summary>
        /// Rebuilds the platform app-link index with one entry per product and one per category for
        /// the current country and language.
        /// </summary>
        private async void PopulateDeepLinkSearch()
        {
            if (!_appManager.IsDeepLinksAvailable)
            {
                return;
            }

            // Skips the rebuild while the next refresh time is still ahead.
            if (_appSettings.LatestDeepLinksUpdate > DateTime.Now)
            {
                return;
            }

            try
            {
                // Previously stored links are deregistered first, so entries from an earlier
                // country or language do not linger.
                foreach (var link in _appSettings.DeepLinks)
                {
                    Xamarin.Forms.Application.Current.AppLinks.DeregisterLink(new Uri(link));
                }

                // Waits on the prices source set by SwitchCountry.
                var products = await GetProductsAsync();
                var updatedLinks = new List<string>();

                var lang = _localizeService.CurrentCultureInfo.TwoLetterISOLanguageName.ToLower();
                var countryCode = _localizeService.CurrentRegionInfo.TwoLetterISORegionName.ToLower();

                foreach (var product in products)
                {
                    // GetProductsAsync keeps only products with at least one category and a print
                    // type, so First always finds an element and PrintType is set.
                    var category = product.Categories.First();
                    // For country de, language en, category 3, print type 7 and product 12, the
                    // path after WebUrl is /de/en/prices/3/printtypes/7/products/12.
                    var productLink = string.Format(
                        "{0}/{1}/{2}/prices/{3}/printtypes/{4}/products/{5}",
                        _appSettings.WebUrl,
                        countryCode,
                        lang,
                        category.Id,
                        product.PrintType.Id,
                        product.Id
                    );

                    var productLinkEntry = new Xamarin.Forms.AppLinkEntry
                    {
                        Title = product.Name + " " + product.PrintType.Name + " (" + category.Name + ")",
                        Description = product.Description ?? _appManager.AppName + " " + product.Name,
                        AppLinkUri = new Uri(productLink, UriKind.RelativeOrAbsolute),
                    };

                    // The thumbnail is set only on iOS.
                    if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                    {
                        productLinkEntry.Thumbnail = Xamarin.Forms.ImageSource.FromFile("Icon-App-76x76.png");
                    }

                    productLinkEntry.KeyValues.Add("contentType", "Prices");
                    productLinkEntry.KeyValues.Add("appName", _appManager.AppName);
                    productLinkEntry.KeyValues.Add("companyName", "Renrador.com");

                    Xamarin.Forms.Application.Current.AppLinks.RegisterLink(productLinkEntry);

                    updatedLinks.Add(productLink);
                }

                // Distinct drops repeated category objects collected from several products, so
                // each category gets one entry.
                var categories = products.SelectMany(s => s.Categories).Distinct();
                foreach (var cat in categories)
                {
                    var categoryLink = string.Format(
                        "{0}/{1}/{2}/prices/{3}",
                        _appSettings.WebUrl,
                        countryCode,
                        lang,
                        cat.Id
                    );

                    var categoryLinkEntry = new Xamarin.Forms.AppLinkEntry
                    {
                        Title = cat.Name,
                        Description = cat.Description ?? _appManager.AppName + " " + cat.Name,
                        AppLinkUri = new Uri(categoryLink, UriKind.RelativeOrAbsolute),
                    };

                    if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                    {
                        categoryLinkEntry.Thumbnail = Xamarin.Forms.ImageSource.FromFile("Icon-App-76x76.png");
                    }
                    categoryLinkEntry.KeyValues.Add("contentType", "Categories");
                    categoryLinkEntry.KeyValues.Add("appName", _appManager.AppName);
                    categoryLinkEntry.KeyValues.Add("companyName", "Renrador.com");

                    Xamarin.Forms.Application.Current.AppLinks.RegisterLink(categoryLinkEntry);

                    updatedLinks.Add(categoryLink);
                }

                // Stored links and the next refresh time are written only after every entry is
                // registered. A failure part-way keeps the old timestamp, so the next call tries
                // again.
                _appSettings.DeepLinks = updatedLinks;
                _appSettings.LatestDeepLinksUpdate = DateTime.Now.AddDays(30);
            }
            catch (Exception ex)
            {
                // Exceptions from an async void method cannot reach a caller, so they are traced
                // here instead.
                _mvxTrace.Trace(MvxTraceLevel.Error, "DeepLinksError", ex.Message, ex);
            }
        }

        public async Task<List<DeliveryTypeViewModel>> GetDeliveryTypesAsync()
        {
            // Waits on whichever deliveries source is current at call time.
            return await _deliveriesTcs.Task;
        }

        private Task<NormalizedProductsViewModel> GetNormalizedProductsAsync()
        {
            return _pricesTcs.Task;
        }

        public async Task<List<ProductViewModel>> GetProductsAsync()
        {
            var normalizedProducts = await GetNormalizedProductsAsync();

            var result = new List<ProductViewModel>();

            // Products arrive with ids only, and each is linked in place to its category, print
            // type, country and supplier objects.
            foreach (var product in normalizedProducts.Products)
            {
                product.Categories =
                    normalizedProducts.Categories.Where(f => product.CategoryIds.Contains(f.Id)).ToList();

                product.PrintType =
                    normalizedProducts.PrintTypes.FirstOrDefault(f => f.Id == product.PrintTypeId);
                product.Country = normalizedProducts.Countries.FirstOrDefault(f => f.Id == product.CountryId);
                product.Supplier = normalizedProducts.Suppliers.FirstOrDefault(f => f.Id == product.SupplierId);

                // Only fully resolved products are returned. For example, a product whose
                // PrintTypeId matches no print type is dropped.
                if (product.Categories.Any()
                    && product.PrintType != null
                    && product.Country != null
                    && product.Supplier != null)
                {
                    result.Add(product);
                }
            }

            return result;
        }

        public async Task<List<PaymentTypeViewModel>> GetPaymentTypesAsync()
        {
            var list = await _paymentTypesTcs.Task;

            // An empty list for a non-default country triggers a retried fetch for the default
            // country into a fresh source. For example, a country with no payment types yields the
            // default country's list.
            if (!list.Any() && _initCountry.Code != _appSettings.DefaultCountryCode)
            {
                _paymentTypesTcs = new TaskCompletionSource<List<PaymentTypeViewModel>>();
                TaskRetryExtensions
                    .ToFunc(() => _paymentTypesCachedRepository.ByCountryCodeGetAsync(_appSettings.DefaultCountryCode))
                    .OperationWithBasicRetryAsync()
                    .ContinueInCompletionSource(_paymentTypesTcs);

                list = await _paymentTypesTcs.Task;
            }

            return list;
        }

        public async Task<List<CategoryViewModel>> GetCategoriesAsync()
        {
            var normalizedProducts = await GetNormalizedProductsAsync();

            // Sorted ascending by Sorting, and categories with no product are included.
            return normalizedProducts.Categories.OrderBy(o => o.Sorting).ToList();
        }

        /// <summary>
        /// After this method finished normally there is no needs to call this method twice
        /// </summary>
        public async Task CreateUpdateUserAsync(UpdateUserViewModel user)
        {
            if (user == null)
            {
                throw new Exception("User cannot be empty");
            }

            // Six device fields joined by single spaces.
            var deviceInfo = string.Format(
                "{0} {1} {2} {3} {4} {5}",
                _deviceInfo.Idiom,
                _deviceInfo.Model,
                _deviceInfo.Name,
                _deviceInfo.Manufacturer,
                _deviceInfo.Platform,
                _deviceInfo.VersionString);

            // Server-side fields are overwritten on the passed object itself.
            user.Id = _appSettings.UserId;
            user.CountryInfo = _localizeService.CurrentRegionInfo.TwoLetterISORegionName;
            user.LanguageInfo = _langInfo;
            user.DeviceInfo = deviceInfo;
            // TimeSpan text such as 02:00:00, or -05:00:00 west of UTC.
            user.TimeZoneOffset = DateTimeOffset.Now.Offset.ToString();

            // Cached before the post, so GetCachedUserAsync works even if the post fails.
            _cachedUser = user;

            await TaskRetryExtensions
                .ToFunc<Task>(() => _usersSwaggerClient.PostAsync(user))
                .OperationWithBasicRetryAsync();
        }

        public Task<UpdateUserViewModel> GetCachedUserAsync()
        {
            // Throws instead of waiting when no user has been set.
            if (_cachedUser == null)
            {
                throw new Exception("CreateUpdateUserAsync should called first");
            }

            return Task.FromResult(_cachedUser);
        }

        public async Task<List<CountryViewModel>> GetDeliveryCountriesAsync()
        {
            // If called before InitAsync, it waits on the first source, which InitAsync keeps and
            // fills.
            return await _countriesTcs.Task;
        }
    }
}
