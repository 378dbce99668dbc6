/*
 * Lists the distinct print types used by the products of one category and, on a tap, opens the
 * price list for that category and print type. The category id comes from Prepare or, as a string,
 * from Init; PostStart reads it after loading the products and categories. If that id is not among
 * the loaded categories, the view closes and opens the category's prices web page instead. The
 * stored category id and the tapped print type's id together form the parameter that
 * PriceSelectorViewModel.Prepare receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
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
	public class PrintTypeSelectorViewModel : BaseViewModel<ViewModelNavigation.PrintTypeSelectorParam>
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
		/// <summary>
		/// Stays 0 if neither Prepare nor Init sets it, and 0 is then looked up like any other id.
		/// </summary>
		private int _categoryId;
		private List<ProductViewModel> _products;
		private List<CategoryViewModel> _categories;
		private string _countryCode;
		private string _languageCode;
		private Navigation.CommonNavigation _commonNavigation;
		private List<PrintTypeViewModel> _subCategories;
		private string _subCategoryTitle;
		#endregion
		
		#region Properties
		public Navigation.CommonNavigation CommonNavigation
		{
			get => _commonNavigation; 
			private set => SetProperty(ref _commonNavigation, value);
		}
		public List<PrintTypeViewModel> SubCategories
		{
			get => _subCategories; 
			set => SetProperty(ref _subCategories, value);
		}
		
		public string SubCategoryTitle 
		{
			get => _subCategoryTitle; 
			set => SetProperty(ref _subCategoryTitle, value);
		}
		
		public bool HasItemInShoppingCart => _orderManager.AnyOrderItems();
		
		#endregion
		
		public PrintTypeSelectorViewModel(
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
			_languageCode = localizeService.CurrentCultureInfo.TwoLetterISOLanguageName.ToLower();
		}

		public override async void PostStart()
		{
			base.PostStart();
			IsBusy = true;
			
			_products = await _serverDataHolder.GetProductsAsync();
			_categories = await _serverDataHolder.GetCategoriesAsync();
			// With no products loaded, only IsBusy is cleared; the category lookup and the list
			// below are skipped.
			if (_products != null)
			{
				var result = _categories.FirstOrDefault(f => f.Id == _categoryId);
				// Unknown category: for country "de", language "de" and category 5, the web page
				// path becomes "{WebUrl}/de/de/prices/5". SubCategories and the title are left
				// unset.
				if (result == null)
				{
					Close();
					var title = _localizeService.Translate("Prices_DetailsBrowserTitle");
					var parameter = new ViewModelNavigation.WebBrowserViewModelParams
					{
						Url = $"{_appSettings.WebUrl}/{_countryCode}/{_languageCode}/prices/{_categoryId}",
						Title = title
					};
					await _navigationService.Navigate<WebBrowserViewModel, ViewModelNavigation.WebBrowserViewModelParams>(parameter);
					return;
				}

				
				// Print types are compared by Id alone, and Distinct keeps the first instance it
				// meets for each Id. For example, products with print types 1, 1 and 2 in category
				// 5 give two entries, which are then ordered by their own Sorting.
				SubCategories = _products
					.Where(w => w.CategoryIds.Contains(_categoryId))
					.Select(s => s.PrintType)
					.Distinct(new GenericComparer<PrintTypeViewModel>((x, y) => x.Id == y.Id, obj => obj.Id.GetHashCode()))
					.OrderBy(o => o.Sorting)
					.ToList();
				// The category was found above, so this yields its Name.
				SubCategoryTitle = _categories.FirstOrDefault(f => f.Id == _categoryId)?.Name;
			}
			IsBusy = false;
		}

		public override void Prepare(ViewModelNavigation.PrintTypeSelectorParam printTypeSelectorParam)
		{
			_categoryId = printTypeSelectorParam.CategoryId;
		}

		/// <summary>
		/// Any null or empty argument leaves the state unchanged. A non-numeric categoryId throws
		/// FormatException after the country and language have been replaced.
		/// </summary>
		public void Init(string countryCode, string languageCode, string categoryId)
		{
			if (string.IsNullOrEmpty(countryCode) || 
			    string.IsNullOrEmpty(languageCode) || 
			    string.IsNullOrEmpty(categoryId))
			{
				return;
			}
			_countryCode = countryCode;
			_languageCode = languageCode;
			_categoryId = int.Parse(categoryId);
		}
		
		/// <summary>
		/// A new command is built on each read. The tapped item must be a PrintTypeViewModel, the
		/// element type of SubCategories.
		/// </summary>
		public ICommand SelectedItemExecuteCommand => new MvxAsyncCommand<ItemTappedEventArgs>(async (args) =>
		{
			var printType = (PrintTypeViewModel) args.Item;
			await _navigationService.Navigate<PriceSelectorViewModel, ViewModelNavigation.PriceSelectorParam>(
				new ViewModelNavigation.PriceSelectorParam()
				{
					CategoryId = _categoryId,
					PrintTypeId = printType.Id
				});
		});
	}
}
