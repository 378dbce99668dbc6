/*
 * Shows the products of one category, optionally narrowed to one print type, and opens a product's
 * details when one is tapped. The category and print type arrive either as a navigation parameter
 * through Prepare, or as strings through Init, which parses them and passes them on to Prepare.
 * Either call must come before PostStart, which reads the stored parameter. PostStart loads the
 * product list, filters and sorts it into CategoryPrices, and sets the bar title. When nothing
 * matches, the view closes itself and opens the matching prices web page instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.Platform;
using Xamarin.Forms;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using Renrador.Mobile.Core.ViewModels.Navigation;

namespace Renrador.Mobile.Core.ViewModels
{
	public class PriceSelectorViewModel : BaseViewModel<ViewModelNavigation.PriceSelectorParam>
	{		
		#region Fields
		private readonly IMvxNavigationService _navigationService;
		private readonly IAppSettings _settings;
		private readonly IUserDialogs _userDialogs;
		private readonly ILocalizeService _localizeService;
		private readonly IAppManager _appManager;
		private readonly IServerDataHolder _serverDataHolder;
		private readonly IAppSettings _appSettings;
		private readonly IMvxTrace _mvxTrace;
		private readonly IOrderManager _orderManager;
		private Navigation.CommonNavigation _commonNavigation;
		private ViewModelNavigation.PriceSelectorParam _parameter;
		/// <summary>
		/// Full, unfiltered product list from the last PostStart; only its filtered copy is exposed
		/// through CategoryPrices.
		/// </summary>
		private List<ProductViewModel> _prices;
		private string _countryCode;
		private string _languageCode;
		private List<CategoryPrice> _categoryPrices;
		private string _categoryBarTitle;
		#endregion
		
		#region Properties
		public Navigation.CommonNavigation CommonNavigation
		{
			get => _commonNavigation;
			private set => SetProperty(ref _commonNavigation, value);
		}
		
		public string LanguageCode
		{
			get => _languageCode;
			private set => SetProperty(ref _languageCode, value);
		}
		
		public List<CategoryPrice> CategoryPrices
		{
			get => _categoryPrices; 
			set => SetProperty(ref _categoryPrices, value);
		}
		
		public string CategoryBarTitle
        {
            get => _categoryBarTitle;
            set => SetProperty(ref _categoryBarTitle, value);
        }
		/// <summary>
		/// Read from the order manager on every get; this class raises no change notification for
		/// it.
		/// </summary>
		public bool HasItemInShoppingCart => _orderManager.AnyOrderItems();
		#endregion
		
		public PriceSelectorViewModel(
			IPhotoEnumerator photoEnumerator, 
			IMvxNavigationService navigationService,
			ILocalizeService localizeService,
			IUserDialogs userDialogs,
			IAppSettings settings,
			IAppManager appManager,
			IAppSettings appSettings,
			IServerDataHolder serverDataHolder,
			IMvxTrace mvxTrace,
			IOrderManager orderManager,
			Navigation.CommonNavigation commonNavigation)
		{
			_navigationService = navigationService;
			_localizeService = localizeService;
			_userDialogs = userDialogs;
			_settings = settings;
			_appSettings = appSettings;
			_appManager = appManager;
			_serverDataHolder = serverDataHolder;
			_mvxTrace = mvxTrace;
			_orderManager = orderManager;
			CommonNavigation = commonNavigation;
			// The web page fallback's locale; a deep link's Init replaces it with the link's.
			_countryCode = localizeService.CurrentRegionInfo.TwoLetterISORegionName.ToLower();
			LanguageCode = localizeService.CurrentCultureInfo.TwoLetterISOLanguageName.ToLower();
		}

		/// <summary>
		/// If either the product list or the parameter is null, nothing is filtered and
		/// CategoryPrices keeps its earlier value.
		/// </summary>
		public override async void PostStart()
		{
			base.PostStart();
			IsBusy = true;
			
			_prices = await _serverDataHolder.GetProductsAsync();
			if (_prices != null && _parameter != null)
			{
				// A null PrintTypeId keeps every product in the category; otherwise the print type
				// must match too. For example, with category 5 and print type 2, a product in
				// categories 5 and 7 with print type 3 is dropped, and one with print type 2 is
				// kept.
				CategoryPrices = _prices
					.Where(w => w.CategoryIds.Contains(_parameter.CategoryId) &&
					            (_parameter.PrintTypeId == null || 
					             (w.CategoryIds.Contains(_parameter.CategoryId) && w.PrintType.Id == _parameter.PrintTypeId)))
					.OrderBy(o => o.Sorting)
					.Select(s => new CategoryPrice
					{
						Instance = s
					})
					.ToList();
				// No match: for country "de", language "de", category 5 and print type 2, the web
				// page path becomes "{WebUrl}/de/de/prices/5/printtypes/2". The method returns
				// without setting a title.
				if (!CategoryPrices.Any())
				{
					Close();
					var title = _localizeService.Translate("Prices_DetailsBrowserTitle");
					var parameter = new ViewModelNavigation.WebBrowserViewModelParams
					{
						Url = $"{_appSettings.WebUrl}/{_countryCode}/{LanguageCode}/prices/{_parameter.CategoryId}/printtypes/{_parameter.PrintTypeId}",
						Title = title
					};
					await _navigationService.Navigate<WebBrowserViewModel, ViewModelNavigation.WebBrowserViewModelParams>(parameter);
					return;
				}
				// The list is non-empty here, so FirstOrDefault yields an item. With no print type
				// filter, the title comes from the lowest-Sorting product.
				var printType = CategoryPrices.FirstOrDefault().Instance.PrintType;
				CategoryBarTitle = printType.Name;
			}
			IsBusy = false;
		}

		/// <summary>
		/// Stores the parameter for PostStart; a later call replaces it.
		/// </summary>
		public override void Prepare(ViewModelNavigation.PriceSelectorParam parameter)
		{
			_parameter = parameter;
		}

		public void Init(string countryCode, string languageCode, string categoryId, string printTypeId)
		{
			// Any null argument leaves the locale and the parameter unchanged.
			if (countryCode == null || languageCode == null || categoryId == null || printTypeId == null)
			{
				return;
			}
			_countryCode = countryCode;
			LanguageCode = languageCode;
			// A non-numeric string throws FormatException here, after the country and language
			// have already been replaced.
			var categoryResult = int.Parse(categoryId);
			var printResult = int.Parse(printTypeId);
			Prepare(new ViewModelNavigation.PriceSelectorParam{CategoryId = categoryResult, PrintTypeId = printResult});
		}
		
		/// <summary>
		/// A new command is built on each read. The tapped item is cast to CategoryPrice, the
		/// element type of CategoryPrices.
		/// </summary>
		public ICommand SelectedItemExecuteCommand => new MvxAsyncCommand<ItemTappedEventArgs>(async (args) =>
		{
			var result = (CategoryPrice) args.Item;
			var instance = result.Instance;
			await _navigationService.Navigate<ProductInfoViewModel, ViewModelNavigation.ProductInfoParam>(
				new ViewModelNavigation.ProductInfoParam
				{
					ProductId = instance.Id,
					PrintTypeId = instance.PrintType.Id,
					IsInfo = false
				});
		});
	}

	/// <summary>
	/// Wraps one product so that the list rows bind to its Instance.
	/// </summary>
	public class CategoryPrice
	{
		public ProductViewModel Instance { get; set; }
	}
}
