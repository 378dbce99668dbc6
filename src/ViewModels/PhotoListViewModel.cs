/*
 * Shows the user's photos as rows of three checkable images and lets each one be added to or
 * removed from the order for one product. In normal mode the photos come from the device gallery;
 * in edit mode they are the distinct files of the order items passed in. PostStart loads the first
 * page through SetPhotos, and OnLoadMoreCommandAsync fetches later pages as rows near the end
 * appear. Those pages, and files picked from a folder, all pass through SetListDataSource, which
 * appends rows or inserts them at the top; top insertions are counted in _insertedRowCount so
 * paging skip counts stay aligned. Tapping an image opens OrderAddItemViewModel and applies the
 * returned order item through the order manager, and unselecting removes the file from every
 * matching order item. Members that read _parameter depend on Prepare having stored it.
 */
using System;
using Acr.UserDialogs;
using FFImageLoading;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.Platform;
using Plugin.Permissions.Abstractions;
using Renrador.Mobile.Core.CustomControls;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.ViewModels.Interfaces;
using Renrador.Mobile.Core.ViewModels.Navigation;
using Serilog.Events;
using Xamarin.Forms;

using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Renrador.Mobile.Core.ViewModels
{
	public class PhotoListViewModel : BaseViewModel<ViewModelNavigation.PhotoListParam>, IBackButtonViewModel
	{
		#region Consts
		/// <summary>
		/// Number of files asked for per page; at three per row, 300 files fill 100 rows.
		/// </summary>
		const int PhotoPageSize = 300;
		/// <summary>
		/// Besides naming a row count, this value is used as a 100 ms pause in every Task.Delay
		/// call below.
		/// </summary>
		const int RowPageSize = 100;
		/// <summary>
		/// Paging starts when the row this many places from the end, or the last row, becomes
		/// visible.
		/// </summary>
		const int TwentyPercRowPageSize = 20;
		#endregion

		#region Readonly fields
		readonly IMvxNavigationService _navigationService;

		readonly IAppSettings _settings;
		readonly IPhotoEnumerator _photoEnumerator;
		readonly IServerDataHolder _serverDataHolder;
		readonly IFileUploadManager _fileUploadManager;
		readonly IUserDialogs _userDialogs;
		readonly ILocalizeService _localizeService;
		readonly IAppManager _appManager;
		readonly IAppSettings _appSettings;
		readonly IPermissions _permissions;
		readonly IOrderManager _orderManager;
		readonly IDeviceInfo _deviceInfo;
		readonly IMvxTrace _mvxTrace;
		#endregion

		CommonNavigation commonNavigation;
		public CommonNavigation CommonNavigation
		{
			get => commonNavigation;
			private set
			{
				if (Equals(commonNavigation, value)) return;

				commonNavigation = value;
				RaisePropertyChanged(() => CommonNavigation);
			}
		}

		#region PropertiesOnUi

		/// <summary>
		/// Recomputed from the current order items on every read, so each change to the order is
		/// followed by RaisePropertyChanged for it.
		/// </summary>
		public double TotalPrice => PhotoRowCollectionHelper.GetTotalPrintCost(_orderManager.GetOrderItems());

		MvxObservableCollection<PhotoRow> checkablePhotoList;
		public MvxObservableCollection<PhotoRow> CheckablePhotoList
		{
			get => checkablePhotoList;
			set
			{
				if (Equals(checkablePhotoList, value)) return;

				checkablePhotoList = value;
				RaisePropertyChanged(() => CheckablePhotoList);
			}
		}

		/// <summary>
		/// The height of one three-photo cell plus a fixed 5 units.
		/// </summary>
		public double ListRowHeight => ThreePhotosRowViewCell.SizeRequest + 5;

		/// <summary>
		/// Setting busy also flips MakeOrderIsEnabled to the opposite value, so the order button is
		/// off while loading.
		/// </summary>
		public override bool IsBusy
		{
			get => base.IsBusy;
			set
			{
				MakeOrderIsEnabled = !value;
				base.IsBusy = value;
				RaisePropertyChanged(() => IsBusy);
			}
		}

		/// <summary>
		/// Raised with a null sender and the row that holds the first file added from another
		/// source, so the view can scroll to it.
		/// </summary>
		public event EventHandler<PhotoRow> ScrollToRowEvent;

		bool makeOrderIsEnabled;
		public bool MakeOrderIsEnabled
		{
			get => makeOrderIsEnabled;
			set
			{
				if (makeOrderIsEnabled == value) return;

				makeOrderIsEnabled = value;
				RaisePropertyChanged(() => MakeOrderIsEnabled);
			}
		}

		public string CategoryBarBreadcrumbs
		{
			get
			{
				// Products sold in sets (QuantitySet other than 1) get a localized suffix
				// formatted with the set size, for example 4; single items get an empty suffix.
				var stringFormatSetDesc = _parameter.Product.QuantitySet == 1
					? ""
					: string.Format(_localizeService.Translate("PhotoList_CountsSetDescription"), _parameter.Product.QuantitySet);

				return $"{_parameter.Product.PrintType.Name} {_parameter.Product.Name} {stringFormatSetDesc}";
			}
		}

		public string CategoryBarCounts
		{
			get
			{
				var currentOrderItemFiles = _orderManager.GetSelectedFilesForProduct(_parameter.Product);

				if (_parameter.Product.QuantitySet == 1)
				{
					return string.Format(_localizeService.Translate("PhotoList_Counts"), currentOrderItemFiles.Count);

				}
				else
				{
					// The set being filled, never below 1: with QuantitySet 4, five selected files
					// give ceil(1.25) = 2, and zero files give max(1, 0) = 1.
					var currentGroup = Math.Max(1, Math.Ceiling((double)currentOrderItemFiles.Count / _parameter.Product.QuantitySet));

					// Capacity across all order items of this product: two order items of a
					// 4-photo set give 8.
					var formattedTotalCount = _parameter.Product.QuantitySet * _orderManager.GetOrderItems().Count(c => (c.Product.Id == _parameter.Product.Id));

					return string.Format(_localizeService.Translate("PhotoList_CountsSet"), currentOrderItemFiles.Count, formattedTotalCount, currentGroup);
				}
			}
		}
		#endregion

		public PhotoListViewModel(
			IPhotoEnumerator photoEnumerator,
			IMvxNavigationService navigationService,
			ILocalizeService localizeService,
			IUserDialogs userDialogs,
			IAppSettings settings,
			IServerDataHolder serverDataHolder,
			IFileUploadManager fileUploadManager,
			IAppManager appManager,
			IAppSettings appSettings,
			IPermissions permissions,
			IOrderManager orderManager,
			IDeviceInfo deviceInfo,
			IMvxTrace mvxTrace,
			CommonNavigation commonNavigation)

		{
			_navigationService = navigationService;
			_localizeService = localizeService;
			_userDialogs = userDialogs;
			_settings = settings;
			_photoEnumerator = photoEnumerator;
			_serverDataHolder = serverDataHolder;
			_fileUploadManager = fileUploadManager;
			_appManager = appManager;
			_appSettings = appSettings;
			_permissions = permissions;
			_orderManager = orderManager;
			_deviceInfo = deviceInfo;
			_mvxTrace = mvxTrace;

			CommonNavigation = commonNavigation;
			// Starts with an empty collection so bindings never see null before photos load.
			CheckablePhotoList = new MvxObservableCollection<PhotoRow>();
		}

		/// <summary>
		/// Static, so the toast is shown at most once per process, whichever instance shows it.
		/// </summary>
		static bool IsDragAndDropSupportToastShown = false;
		/// <summary>
		/// Runs as async void: sets busy, may show the drag-and-drop hint on UWP desktops and
		/// tablets, loads photos, waits 100 ms, then clears busy on the main thread.
		/// </summary>
		public override async void PostStart()
		{
			base.PostStart();

			IsBusy = true;

			if (!IsDragAndDropSupportToastShown && _deviceInfo.Platform == "UWP" &&
				(_deviceInfo.Idiom == "Desktop" || _deviceInfo.Idiom == "Tablet"))
			{
				_userDialogs.Toast(_localizeService.Translate("PhotoList_DragAndDropFilesIntoApp"));
				IsDragAndDropSupportToastShown = true;
			}

			await SetPhotos();

			await Task.Delay(RowPageSize);

			Device.BeginInvokeOnMainThread(() =>
			{
				IsBusy = false;
			});

		}

		private async Task SetPhotos()
		{
			// A permission is requested only when it isn't granted. The requested result replaces
			// the checked status only if the returned dictionary holds that permission's key.
			var statusPhotos = await _permissions.CheckPermissionStatusAsync(Permission.Photos);
			if (statusPhotos != PermissionStatus.Granted)
			{
				var results = await _permissions.RequestPermissionsAsync(Permission.Photos);

				if (results.ContainsKey(Permission.Photos))
					statusPhotos = results[Permission.Photos];
			}

			var statusExternalStorage = await _permissions.CheckPermissionStatusAsync(Permission.Storage);
			if (statusExternalStorage != PermissionStatus.Granted)
			{
				var results = await _permissions.RequestPermissionsAsync(Permission.Storage);

				if (results.ContainsKey(Permission.Storage))
					statusExternalStorage = results[Permission.Storage];
			}

			// Both permissions must be granted. Otherwise nothing loads and the user gets an
			// alert, which is also logged as an analytics event.
			if (statusPhotos == PermissionStatus.Granted && statusExternalStorage == PermissionStatus.Granted)
			{
				CheckablePhotoList.Clear();
				// Clearing the list also drops rows inserted from other sources, so the counter
				// goes back to 0 for the skip count in OnLoadMoreCommandAsync.
				_insertedRowCount = 0;
				var photos = await GetPhotosAsync(true, 0, PhotoPageSize);
				SetListDataSource(photos);
			}
			else
			{
				await Task.Delay(RowPageSize);

				await _userDialogs.AlertAsync(_localizeService.Translate("Main_AccessToPhotoGalleryIsDenied"));

				Microsoft.AppCenter.Analytics.Analytics.TrackEvent("PhotoListView: Photo gallery is denied");
			}
		}

		public override void ViewAppeared()
		{
			base.ViewAppeared();
			// Both values are computed from the order manager rather than stored, so they are
			// re-read each time the view appears.
			RaisePropertyChanged(() => TotalPrice);
			RaisePropertyChanged(() => CategoryBarCounts);
		}

		ViewModelNavigation.PhotoListParam _parameter;
		public override void Prepare(ViewModelNavigation.PhotoListParam parameter)
		{
			_parameter = parameter;
		}

		/// <summary>
		/// Set while a page is being fetched, so visibility events that arrive during the await
		/// don't start a second load.
		/// </summary>
		bool _isLoadingMore;
		// Rows of files added from another source, inserted above the gallery's rows.
		int _insertedRowCount;
		public IMvxAsyncCommand<ItemVisibilityEventArgs> OnLoadMoreCommandAsync
		{
			// Each read of the property builds a new command instance.
			get => new MvxAsyncCommand<ItemVisibilityEventArgs>(
			async (val) =>
			{
				var rowCount = CheckablePhotoList.Count;

				// Nothing is paged until the first page has produced rows.
				if (rowCount == 0) return;

				var photoRow = val.Item as PhotoRow;

				// With fewer than 20 rows, index rowCount - 20 would be negative, so paging isn't
				// attempted.
				var checkRows = !_isLoadingMore && rowCount >= TwentyPercRowPageSize;

				if (checkRows)
				{
					// Rows are compared by reference with the item the list reports as appearing.
					var pagingRowAppeared = checkablePhotoList[rowCount - TwentyPercRowPageSize] == photoRow || checkablePhotoList[rowCount - 1] == photoRow;

					if (pagingRowAppeared)
					{
						_isLoadingMore = true;

						// calc skip count: the gallery's photos shown, not counting the inserted rows
						var skipCount = (rowCount - 1 - _insertedRowCount) * 3;
						// Every row but the last holds three photos, and the last row adds its
						// real count. With 102 rows, 2 of them inserted, and a full last row: (102
						// - 1 - 2) * 3 + 3 = 300.
						skipCount += checkablePhotoList[rowCount - 1].CountPhoto;

						var photos = await GetPhotosAsync(false, skipCount, PhotoPageSize);
						SetListDataSource(photos);

						_isLoadingMore = false;
					}
				}
			});
		}

		/// <summary>
		/// In normal mode the enumerator pages the gallery and receives the refresh flag. In edit
		/// mode, the refresh flag is ignored and the distinct file infos of the passed order items
		/// are paged in memory with Skip and Take.
		/// </summary>
		async Task<List<IFileInfo>> GetPhotosAsync(bool refresh, int skip, int take)
		{
			if (!_parameter.IsEditMode)
			{
				return await _photoEnumerator.GetAllAsync(refresh, skip, take);
			}

			return _parameter.OrderItems.SelectMany(s => s.Files.Select(ss => ss.FileInfo))
				.Distinct()
				.Skip(skip)
				.Take(take)
				.ToList();
		}

		public IMvxAsyncCommand<TappableImageViewTapArgs> OnSelectImageTappedCommand
		{
			get => new MvxAsyncCommand<TappableImageViewTapArgs>(
			async (TappableImageViewTapArgs args) =>
			{
				// The tapped image's tag carries the file id used to find its checkable image in
				// the rows.
				string id = (string)args.Tag;
				var checkablePhoto = CheckablePhotoList.FindCheckableImage(id);

				if (checkablePhoto == null) return;

				// Kept off while the add-item page is open and turned back on when its result
				// returns.
				MakeOrderIsEnabled = false;


				// The existing order item for this product and file, or null when the photo isn't
				// in the order yet.
				var oldOrderItem = _orderManager.GetCurrentOrderItem(_parameter.Product, checkablePhoto.FileInfo);

				var selectedPhotoParam = new ViewModelNavigation.SelectedPhotoViewModelParam()
				{
					FileInfo = checkablePhoto.FileInfo,
					Product = _parameter.Product,
					CurrentOrderItem = oldOrderItem
				};
				// Awaits the page's result; null means nothing is applied and the photo's state is
				// left as it was.
				var newOrderItem = await _navigationService.Navigate<OrderAddItemViewModel, ViewModelNavigation.SelectedPhotoViewModelParam, OrderItemModel>(selectedPhotoParam);

				ImageService.Instance.InvalidateMemoryCache();
				MakeOrderIsEnabled = true;

				// A deleted result is handed to the unselect flow, which asks for its own
				// confirmation.
				if (newOrderItem != null && newOrderItem.Deleted)
				{
					await OnUnselectImageTappedCommand.ExecuteAsync(args);

					return;
				}

				// When the order already has items and none share the new item's supplier, the
				// user must confirm; cancelling leaves the order unchanged.
				if (newOrderItem != null && _orderManager.AnyOrderItems()
					&& !_orderManager.GetOrderItems().Any(w => w.Product.Supplier.Id == newOrderItem.Product.Supplier.Id))
				{
					string positiveButton = _localizeService.Translate("Ok");
					string negativeButton = _localizeService.Translate("Cancel");

					if (!await _userDialogs.ConfirmAsync(_localizeService.Translate("Main_AnotherSupplierHaveChosen"), null, positiveButton, negativeButton))
						return;
				}

				if (newOrderItem != null)
				{
					// The old item is removed first so the file isn't counted twice once the new
					// item is added.
					_orderManager.RemoveOrderItem(oldOrderItem);

					// Applies when a new set-product item joins existing items of the same
					// product. Because oldOrderItem is null here, cancelling this dialog has
					// removed nothing.
					if (newOrderItem.Product.QuantitySet != 1 && oldOrderItem == null
						&& _orderManager.GetOrderItems().Any(w => w.Product.Id == newOrderItem.Product.Id))
					{

						var dialogMessage = _localizeService.Translate("PhotoList_ExtraFilesAdded");
						string positiveButton = _localizeService.Translate("Ok");
						string negativeButton = _localizeService.Translate("Cancel");

						if (await _userDialogs.ConfirmAsync(string.Format(dialogMessage), null, positiveButton, negativeButton))
						{
							_orderManager.AddOrderItem(newOrderItem);
							checkablePhoto.IsChecked = true;
						}
					}
					else
					{
						_orderManager.AddOrderItem(newOrderItem);
						checkablePhoto.IsChecked = true;
					}

					RaisePropertyChanged(() => TotalPrice);
					RaisePropertyChanged(() => CategoryBarCounts);

					// Persists the order after each applied change.
					await _orderManager.SaveOrderManagerStateAsync();
				}
			}
			);
		}

		public IMvxAsyncCommand<TappableImageViewTapArgs> OnUnselectImageTappedCommand
		{
			get => new MvxAsyncCommand<TappableImageViewTapArgs>(async args =>
			{
				string id = (string)args.Tag;
				var checkablePhoto = CheckablePhotoList.FindCheckableImage(id);
				if (checkablePhoto == null) return;

				var positiveButton = _localizeService.Translate("Ok");
				var negativeButton = _localizeService.Translate("Cancel");
				if (!await _userDialogs.ConfirmAsync(_localizeService.Translate("PreviewSelectedPhoto_DeletePhotoFromList_Message"), null, positiveButton, negativeButton)) return;


				// Only order items of this product that contain the tapped file are touched; other
				// products keep the file.
				var orderItemModels = _orderManager.GetOrderItems()
					.Where(a => a.Files.Any(aa => aa.FileInfo.FileId == checkablePhoto.FileInfo.FileId) && a.Product.Id == _parameter.Product.Id)
					.ToList();

				foreach (var orderItemModel in orderItemModels)
				{
					// Called without being awaited (async void), so server deletions may still run
					// after the loop finishes.
					DeleteTransFiles(orderItemModel, checkablePhoto.FileInfo.FileId);

					// A single-item product loses the whole order item. A set product loses only
					// this file and is removed once it has no files left.
					if (orderItemModel.Product.QuantitySet == 1)
					{
						_orderManager.RemoveOrderItem(orderItemModel);
					}
					else
					{
						orderItemModel.Files.RemoveAll(r => r.FileInfo.FileId == checkablePhoto.FileInfo.FileId);

						if(!orderItemModel.Files.Any())
							_orderManager.RemoveOrderItem(orderItemModel);
					}
				}

				checkablePhoto.IsChecked = false;

				RaisePropertyChanged(() => TotalPrice);
				RaisePropertyChanged(() => CategoryBarCounts);
				await _orderManager.SaveOrderManagerStateAsync();

				// In edit mode the page closes once this product has no order items left.
				if (_parameter.IsEditMode && !_orderManager.GetOrderItems().Any(a => a.Product.Id == _parameter.Product.Id))
				{
					// Need wait before closing
					await Task.Delay(RowPageSize);

					Close();
				}

			});
		}

		/// <summary>
		/// Finds this item's uploaded files for the given file id. Each one is deleted from the
		/// server by CompositeId only if no other order item refers to the same CompositeId.
		/// </summary>
		async void DeleteTransFiles(OrderItemModel orderItemModel, string checkedFileId)
		{
			var transFiles = orderItemModel.Files
				.Where(w => w.UploadStatus == TransformedFileUploadStatus.Uploaded && w.FileInfo.FileId == checkedFileId)
				.ToList();

			foreach (var transFile in transFiles)
			{
				var otherTrans = _orderManager.GetOrderItems().Any(a => a.Files.Any(aa => aa.CompositeId == transFile.CompositeId) && a != orderItemModel);

				if (!otherTrans)
				{
					// delete from server
					await _fileUploadManager.DeleteAsync(transFile.CompositeId, System.Threading.CancellationToken.None);
				}
			}
		}

		public ICommand MakeOrderCommand => new MvxAsyncCommand(async () =>
		{
			// While busy, this shows the same not-selected alert as an empty order.
			if (IsBusy || !_orderManager.AnyOrderItems())
			{
				string message = _localizeService.Translate("Main_NotSelectedPhoto_Message");
				await _userDialogs.AlertAsync(message);
				return;
			}

			CommonNavigation.MakeOrderCommand.Execute(null);
			RaisePropertyChanged(() => TotalPrice);
		});

		/// <summary>
		/// An MvxCommand wrapping an async lambda, so the caller doesn't wait for the picker. An
		/// empty or null pick only clears busy.
		/// </summary>
		public ICommand AddFilesFromPickedFolder => new MvxCommand(async () =>
		{
			IsBusy = true;

			var files = await _photoEnumerator.GetPickedFiles();

			Device.BeginInvokeOnMainThread(() =>
			{
				if (files == null || !files.Any())
				{
					IsBusy = false;
					return;
				}

				SetFilesFromAnotherSource(files);

			});
		});

		/// <summary>
		/// Expects at least one file, because First() is read for the scroll target and the
		/// auto-selection.
		/// </summary>
		public void SetFilesFromAnotherSource(List<IFileInfo> files)
		{
			IsBusy = true;

			// Rows are inserted at the top and counted in _insertedRowCount so later gallery pages
			// skip the right number of photos.
			SetListDataSource(files, insertFirst: true);

			RaisePropertyChanged(() => TotalPrice);

			string fileId = files.First().FileId;
			var row = PhotoRowCollectionHelper.FindRow(CheckablePhotoList, fileId);

			ScrollToRowEvent?.Invoke(null, row);

			IsBusy = false;

			// Opens the add-item flow only for the first file, without awaiting it.
			OnSelectImageTappedCommand.Execute(new TappableImageViewTapArgs() { Tag = fileId });
		}

		public ICommand RefreshCommand => new MvxAsyncCommand(async () =>
		{
			IsBusy = true;

			// Refreshing leaves edit mode for good, so later loads come from the gallery.
			_parameter.IsEditMode = false;

			await SetPhotos();
			RaisePropertyChanged(() => TotalPrice);

			IsBusy = false;
		});

		public bool OnBackButtonPressed()
		{
			// Returns true to report the back press as handled after closing.
			Close();

			return true;
		}

		/// <summary>
		/// Groups files into rows of three. For example, 7 files give rows [0,1,2], [3,4,5] and [6,
		/// Empty, Empty].
		/// </summary>
		void SetListDataSource(List<IFileInfo> photos, bool insertFirst = false)
		{
			var listSource = new List<PhotoRow>();

			for (int i = 0; i < photos.Count(); i += 3)
			{
				var row = new PhotoRow();
				var photoInfo = photos[i];

				// A null first entry skips its whole group of three.
				if (photoInfo != null)
				{
					// Checked state comes from whether the file is among this product's files
					// already selected in the order.
					var currentOrderItemFiles = _orderManager.GetSelectedFilesForProduct(_parameter.Product);

					row.Images[0] = new CheckableImage()
					{
						FileInfo = photoInfo,
						IsChecked = currentOrderItemFiles.Contains(photoInfo)
					};

					if (photos.Count() > i + 1)
					{
						var photoInfo1 = photos[i + 1];
						// A null second or third entry ends this iteration through continue, so
						// the row isn't added.
						if (photoInfo1 != null)
						{
							row.Images[1] = new CheckableImage()
							{
								FileInfo = photoInfo1,
								IsChecked = currentOrderItemFiles.Contains(photoInfo1)
							};
						}
						else continue;
					}
					else
					{
						// With only one file left, both remaining slots are filled with Empty; the
						// next block also sets slot 2 to Empty in that case.
						row.Images[1] = CheckableImage.Empty;
						row.Images[2] = CheckableImage.Empty;
					}

					if (photos.Count() > i + 2)
					{
						var photoInfo2 = photos[i + 2];
						if (photoInfo2 != null)
						{
							row.Images[2] = new CheckableImage()
							{
								FileInfo = photoInfo2,
								IsChecked = currentOrderItemFiles.Contains(photoInfo2)
							};
						}
						else continue;
					}
					else
					{
						row.Images[2] = CheckableImage.Empty;
					}

					listSource.Add(row);
				}
			}
			try
			{
				if (insertFirst)
				{
					// Each row goes to index 0 in turn, so a batch appears at the top in reverse
					// order.
					_insertedRowCount += listSource.Count;
					foreach (var photoRow in listSource)
					{
						CheckablePhotoList.Insert(0, photoRow);
					}
				}
				else if (Device.RuntimePlatform == "UWP" || Device.RuntimePlatform == "iOS")
				{
					foreach (var photoRow in listSource)
					{
						CheckablePhotoList.Add(photoRow);
					}
				}
				else
					CheckablePhotoList.AddRange(listSource);

			}
			catch (Exception exception)
			{
				// Failures while changing the collection are traced at error level and not
				// rethrown, so the list may be left partly filled.
				_mvxTrace.Trace(MvxTraceLevel.Error, "MainViewModel.AddRow", exception.ToStringWithStack());
			}

		}

	}
}
