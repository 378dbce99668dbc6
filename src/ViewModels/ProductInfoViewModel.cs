/*
 * Shows one product's details and sends the user on to the next step. The product is chosen in one
 * of two ways: Prepare receives a ProductInfoParam, or Init parses string route values into one
 * and then calls Prepare. PostStart loads products and delivery types from the server data holder,
 * finds the product by id and fills the bindable text properties. If no product matches, the view
 * model closes itself and opens a web browser view at ShareUrl. OkCommand either goes back, opens
 * the view model named by the product's ImplementationType, or falls back to the photo list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using Renrador.Mobile.Core.ViewModels.Interfaces;
using Renrador.Mobile.Core.ViewModels.Navigation;
using static Renrador.Mobile.Core.ViewModels.Navigation.ViewModelNavigation;
using Xamarin.Essentials;

namespace Renrador.Mobile.Core.ViewModels
{
    /// <summary>
    /// Implements IBackButtonViewModel so that a hardware back press runs the same Close path as
    /// CancelAndBackCommand.
    /// </summary>
    public class ProductInfoViewModel : BaseViewModel<ProductInfoParam>, IBackButtonViewModel
    {
        #region Fields

        private readonly ILocalizeService _localizeService;
        private readonly IMvxNavigationService _navigationService;
        private readonly IServerDataHolder _serverDataHolder;
        private readonly IAppManager _appManager;
        private readonly IUserDialogs _userDialogs;
        private readonly IAppSettings _appSettings;
        private readonly IShare _share;
        /// <summary>
        /// Set only through Prepare. IsInfo, ShareUrl, PostStart and OkCommand all dereference it,
        /// so one of Prepare or Init must have run before they are used.
        /// </summary>
        private ProductInfoParam _parameter;
        
        private ProductViewModel _product;

        /// <summary>
        /// These are the path segments of ShareUrl. Init sets them first. PostStart replaces them
        /// with the current region, the current language and the product's first category, but only
        /// once the product has been found.
        /// </summary>
        private string _countryCode;
        private string _languageCode;
        private string _categoryId;

        #endregion

        #region Properties

        public ProductViewModel Product
        {
            get => _product;
            private set
            {
                if (Equals(_product, value))
                    return;

                _product = value;

                RaisePropertyChanged();
            }
        }

        private List<string> _imageUrls;
        public List<string> ImageUrls
        {
            get => _imageUrls;
            set
            {
                if (Equals(_imageUrls, value))
                    return;

                _imageUrls = value;

                RaisePropertyChanged();
            }
        }

        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                    return;

                _name = value;

                RaisePropertyChanged();
                // ShareCommand is raised along with Name because the share request uses Name as
                // its subject, title and text. Its getter also builds a new command each time it
                // is read.
                RaisePropertyChanged(() => ShareCommand);
            }
        }

        private string _description;
        public string Description
        {
            get => _description;
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal))
                    return;

                _description = value;

                RaisePropertyChanged();
            }
        }

        private string _sku;
        public string SKU
        {
            get => _sku;
            set
            {
                if (string.Equals(_sku, value, StringComparison.Ordinal))
                    return;

                _sku = value;

                RaisePropertyChanged();
            }
        }

        private string _price;
        public string Price
        {
            get => _price;
            set
            {
                if (string.Equals(_price, value, StringComparison.Ordinal))
                    return;

                _price = value;

                RaisePropertyChanged();
            }
        }

        private bool _isTheSet;
        public bool IsTheSet
        {
            get => _isTheSet;
            set
            {
                if (_isTheSet == value)
                    return;

                _isTheSet = value;

                RaisePropertyChanged();
            }
        }

        private string _theSetDescription;
        public string TheSetDescription
        {
            get => _theSetDescription;
            set
            {
                if (string.Equals(_theSetDescription, value, StringComparison.Ordinal))
                    return;

                _theSetDescription = value;

                RaisePropertyChanged();
            }
        }

        private string _options;
        public string Options
        {
            get => _options;
            set
            {
                if (string.Equals(_options, value, StringComparison.Ordinal))
                    return;

                _options = value;

                RaisePropertyChanged();
            }
        }

        private bool _hasOptions;
        public bool HasOptions
        {
            get => _hasOptions;
            set
            {
                if (_hasOptions == value)
                    return;

                _hasOptions = value;

                RaisePropertyChanged();
            }
        }

        private string _discounts;
        public string Discounts
        {
            get => _discounts;
            set
            {
                if (string.Equals(_discounts, value, StringComparison.Ordinal))
                    return;

                _discounts = value;

                RaisePropertyChanged();
            }
        }

        private bool _hasDiscounts;
        public bool HasDiscounts
        {
            get => _hasDiscounts;
            set
            {
                if (_hasDiscounts == value)
                    return;

                _hasDiscounts = value;

                RaisePropertyChanged();
            }
        }

        private string _deliveries;
        public string Deliveries
        {
            get => _deliveries;
            set
            {
                if (string.Equals(_deliveries, value, StringComparison.Ordinal))
                    return;

                _deliveries = value;

                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Init always sets this to false. In info mode, OkCommand only closes the screen.
        /// </summary>
        public bool IsInfo => _parameter.IsInfo;

        /// <summary>
        /// Gives a 3:2 image area. For example, a window width of 360 gives 360 / 1.5 = 240, and
        /// the cast drops any fraction.
        /// </summary>
        public int ImageHeight => (int) (_appManager.WindowWidth / 1.5);

        /// <summary>
        /// Example: country "de", language "de", category "5", print type 3 and product 12 give
        /// "{WebUrl}/de/de/prices/5/printtypes/3/products/12".
        /// </summary>
        public string ShareUrl => $"{_appSettings.WebUrl}/{_countryCode}/{_languageCode}/prices/{_categoryId}/printtypes/{_parameter.PrintTypeId}/products/{_parameter.ProductId}";

        #endregion

        #region Constructors

        public ProductInfoViewModel(ILocalizeService localizeService, IMvxNavigationService navigationService,
            IServerDataHolder serverDataHolder, IAppManager appManager, IAppSettings appSettings, IUserDialogs userDialogs, IShare share)
        {
            _localizeService = localizeService;
            _navigationService = navigationService;
            _serverDataHolder = serverDataHolder;
            _appManager = appManager;
            _userDialogs = userDialogs;
            _appSettings = appSettings;
            _share = share;
        }

        #endregion

        #region Methods

        /// <summary>
        /// MvvmCross calls this for typed navigation before the view model starts. Init also calls
        /// it.
        /// </summary>
        public override void Prepare(ProductInfoParam parameter)
        {
            _parameter = parameter;
        }

        /// <summary>
        /// Route-style entry point. If any value is null, it returns before Prepare, so _parameter
        /// stays unset. int.Parse throws FormatException when an id is not numeric.
        /// </summary>
        public void Init(string countryCode, string languageCode, string categoryId, string printTypeId, string productId)
        {
            if (countryCode == null || 
                languageCode == null || 
                categoryId == null || 
                printTypeId == null || 
                productId == null)
                return;

            _countryCode = countryCode;
            _languageCode = languageCode;
            _categoryId = categoryId;

            Prepare(new ProductInfoParam { IsInfo = false, PrintTypeId = int.Parse(printTypeId), ProductId = int.Parse(productId) });
        }

        public override async void PostStart()
        {
            base.PostStart();

            IsBusy = true;

            // The two lists are awaited one after the other. Both are needed before any property
            // can be filled.
            var products = await _serverDataHolder.GetProductsAsync();
            var deliveryTypes = await _serverDataHolder.GetDeliveryTypesAsync();
            Product = products.FirstOrDefault(f => f.Id == _parameter.ProductId);

            // Fallback when the id matches no loaded product. At this point ShareUrl still holds
            // the codes from Init, because the reassignment below has not run yet.
            if (Product == null)
            {
                Close();

                var title = _localizeService.Translate("Prices_DetailsBrowserTitle");

                await _navigationService.Navigate<WebBrowserViewModel, WebBrowserViewModelParams>(new WebBrowserViewModelParams { Url = ShareUrl, Title = title });

                return;
            }

            // Lowercases the two-letter ISO codes (for example region "DE" becomes "de") so they
            // match the URL scheme used in ShareUrl.
            _countryCode = _localizeService.CurrentRegionInfo.TwoLetterISORegionName.ToLower();
            _languageCode = _localizeService.CurrentCultureInfo.TwoLetterISOLanguageName.ToLower();
            _categoryId = Product?.CategoryIds.First().ToString();

            // An empty SupportedDeliveryTypeIds list means the supplier names no restriction, so
            // every delivery type is kept.
            if (Product.Supplier.SupportedDeliveryTypeIds.Any())
            {
                deliveryTypes = deliveryTypes.Where(w => Product.Supplier.SupportedDeliveryTypeIds.Contains(w.Id)).ToList();
            }

            var deliveryNames = deliveryTypes.Select(s => s.Name);
            // Shows the cheapest delivery price for the product's weight and skips negative
            // results. For example, prices 4.5, -1 and 3 give a minimum of 3, which is then
            // formatted in the current region's currency.
            var deliveriesPriceString = deliveryTypes.Select(s => s.GetDeliveryPrice(Product.SizeType.GetWeight())).Where(w => w >= 0).Min().FormatCurrency(_localizeService.CurrentRegionInfo.ISOCurrencySymbol);

            ImageUrls = Product?.ImageUrls;
            // Example: print type "Canvas", product "A4" and first category "Posters" give "Canvas
            // A4 (Posters)".
            Name = $"{Product?.PrintType.Name} {Product?.Name} ({Product?.Categories.First().Name})";
            Description = Product?.Description;
            SKU = string.Format(_localizeService.Translate("ProductInfo_SKU"), Product?.Id);
            Price = Product?.Price.FormatCurrency(_localizeService.CurrentRegionInfo.ISOCurrencySymbol);
            // Any QuantitySet other than 1 marks the product as a set.
            IsTheSet = Product?.QuantitySet != 1;
            TheSetDescription = string.Format(_localizeService.Translate("PhotoList_CountsSetDescription"), Product?.QuantitySet);
            // Options with a price of zero or more become indented dash lines joined by newlines.
            // If there are none, the text is just "     - ", so HasOptions records whether any
            // exist.
            Options = "     - " + string.Join(Environment.NewLine + "     - ",
                              Product?.Options.Where(w => w.Price >= 0).Select(s => s.Name));
            HasOptions = Product?.Options.Any(w => w.Price >= 0) == true;
            // Options with a negative price are listed as discounts, each with its formatted
            // amount, for example "Matte (-1.00)" in the current currency format.
            Discounts = "     - " + string.Join(Environment.NewLine + "     - ",
                              Product?.Options.Where(w => w.Price < 0).Select(s => $"{s.Name} ({s.Price.FormatCurrency(_localizeService.CurrentRegionInfo.ISOCurrencySymbol)})"));
            HasDiscounts = Product?.Options.Any(w => w.Price < 0) == true;
            // The translated template receives the comma-joined names of the filtered delivery
            // types and the cheapest price computed above.
            Deliveries = string.Format(_localizeService.Translate("ProductInfo_DeliveriesList"), string.Join(", ", deliveryNames), deliveriesPriceString);

            IsBusy = false;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Like the other command properties, this builds a new command on every read.
        /// </summary>
        public ICommand OkCommand => new MvxAsyncCommand(
            async () =>
        {
            // In info mode this screen is only a viewer, so OK behaves like back.
            if (IsInfo)
            {
                CancelAndBackCommand.Execute(null);
                return;
            }

            // ImplementationType names a target view model. It is used only when it is non-empty
            // and the navigation service confirms it can navigate there. The same parameter is
            // then passed on.
            var canNavigate = !string.IsNullOrEmpty(Product.ImplementationType);

            if (canNavigate)
            {
                canNavigate = await _navigationService.CanNavigate(Product.ImplementationType);
            }

            if (canNavigate)
            {
                await _navigationService.Navigate<ProductInfoParam>(Product.ImplementationType, _parameter);

                return;
            }

            // Fallback when no usable ImplementationType exists: the photo list receives the
            // loaded product directly.
            await _navigationService.Navigate<PhotoListViewModel, PhotoListParam>(new PhotoListParam {Product = Product });
        });

        public ICommand CancelAndBackCommand => new MvxCommand(Close);

        public ICommand ShareCommand => new MvxCommand(() =>
        {
            // The returned task is not awaited, so the command returns as soon as the share
            // request has been started.
            _share.ShareRequestAsync(new ShareTextRequest { Uri = ShareUrl, Subject = Name, Title = Name, Text = Name });
        });

        /// <summary>
        /// Returning true tells the platform that the back press has been handled here and its
        /// default back behaviour should not run.
        /// </summary>
        public bool OnBackButtonPressed()
        {
            CancelAndBackCommand.Execute(null);

            return true;
        }

        #endregion
    }
}
