/*
 * Uploads every file of the order items passed to Prepare, showing a sized preview of each file in
 * normal mode and keeping the uploaded and total file counts current. ViewAppeared runs
 * StartUploadAsync, which walks the items and their NotUploaded files. Each file waits for a slot
 * on an AsyncSemaphore sized by GetUploadingThroughput, then uploads on a background task that
 * retries once. A main-thread callback recounts finished files and sets a reset event once every
 * file is Uploaded or Error. A second pass in fast mode retries files left in Error, then the
 * order manager state is saved. Losing connectivity or leaving the view cancels the shared token
 * source and clears IsRunning. Regaining connectivity reruns ViewAppeared while
 * IsInUploadingProcess is still set. Prepare must run before ViewAppeared, because _parameter is
 * dereferenced there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using FFImageLoading;
using FFImageLoading.Work;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using Nito.AsyncEx;
using Renrador.Mobile.Core.Exceptions;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Services;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.ViewModels.Interfaces;
using Renrador.Mobile.Core.ViewModels.Navigation;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.ViewModels
{
	public class FilesUploadViewModel : BaseViewModel<ViewModelNavigation.PaymentSelectorParam>, IBackButtonViewModel
	{
		private readonly IMvxNavigationService _navigationService;
		private readonly IAppSettings _appSettings;
		private readonly IUserDialogs _userDialogs;
		private readonly IServerDataHolder _serverDataHolder;
		private readonly IFileUploadManager _fileUploadManager;
		private readonly ILocalizeService _localizeService;
		private readonly IAppManager _appManager;
		private readonly IOptionModuleManager _optionModuleManager;
		private readonly INotificationManager _notificationManager;
		private readonly IOrderManager _orderManager;
		private readonly IConnectivity _connectivity;
		private readonly IDeviceInfo _deviceInfo;
        private readonly MvvmCross.Platform.Core.IMvxMainThreadDispatcher _mvxMainThreadDispatcher;
        private readonly MvvmCross.Platform.Platform.IMvxTrace _mvxTrace;
        private readonly IVibrateManager _vibrateManager;
        private readonly IScreenIdleTimerManager _screenIdleTimerManager;

		private CommonNavigation _CommonNavigation;
		public CommonNavigation CommonNavigation
		{
			get => _CommonNavigation;
			private set => SetProperty(ref _CommonNavigation, value);
		}

		private IFileInfo _image;
		public IFileInfo Image
		{
			get => _image;
			set => SetProperty(ref _image, value);
		}

		private FilesUploadedCount _filesUploadedCount;
		public FilesUploadedCount FilesUploadedCount
		{
			get => _filesUploadedCount;
			set => SetProperty(ref _filesUploadedCount, value);
		}

		private bool _isRunning;
		public bool IsRunning
		{
			get => _isRunning;
			set
			{
				if (_isRunning == value)
					return;

				_isRunning = value;
				RaisePropertyChanged(() => IsRunning);
			}
		}

		/// <summary>
		/// Fast mode skips the preview and allows more parallel uploads. The setter also raises a
		/// change for FastModeCommand, so bindings read the command again.
		/// </summary>
		private bool _isFastMode;
		public bool IsFastMode
		{
			get => _isFastMode;
			set
			{
				if (_isFastMode == value)
					return;

				_isFastMode = value;
				RaisePropertyChanged(() => FastModeCommand);
				RaisePropertyChanged(() => IsFastMode);
			}
		}

		private List<ITransformation> _Transformations;
		public List<ITransformation> Transformations
		{
			get => _Transformations;
			set => SetProperty(ref _Transformations, value);
		}

		private Aspect _imageAspect;
		public Aspect ImageAspect
		{
			get => _imageAspect;
			set
			{
				if (_imageAspect == value)
					return;

				_imageAspect = value;
				RaisePropertyChanged(() => ImageAspect);
			}
		}

		private double _ImageWidth;
		public double ImageWidth
		{
			get => _ImageWidth;
			set
			{
				if (_ImageWidth == value)
					return;

				_ImageWidth = value;
				RaisePropertyChanged(() => ImageWidth);
			}
		}

		private double _ImageHeight;
		public double ImageHeight
		{
			get => _ImageHeight;
			set
			{
				if (_ImageHeight == value)
					return;

				_ImageHeight = value;
				RaisePropertyChanged(() => ImageHeight);
			}
		}

		/// <summary>
		/// A fraction from 0 to 1, converted from the percent that the upload manager reports.
		/// </summary>
		private double progress;
		public double Progress
		{
			get => progress;
			set
			{
				if (progress == value)
					return;

				progress = value;
				RaisePropertyChanged(() => Progress);
			}
		}

		private OrderItemModel _currentOrderItem;
		public OrderItemModel CurrentOrderItem
		{
			get => _currentOrderItem;
			set => SetProperty(ref _currentOrderItem, value);
		}

		/// <summary>
		/// Set once in the constructor and used as the bounding box when the preview is sized to
		/// the print ratio.
		/// </summary>
		private double _maxImageWidth;
		public double MaxImageWidth
		{
			get => _maxImageWidth;
			private set
			{
				if (_maxImageWidth == value)
					return;

				_maxImageWidth = value;
				RaisePropertyChanged(() => MaxImageWidth);
			}
		}

		private double _maxImageHeight;
		public double MaxImageHeight
		{
			get => _maxImageHeight;
			private set
			{
				if (_maxImageHeight == value)
					return;

				_maxImageHeight = value;
				RaisePropertyChanged(() => MaxImageHeight);
			}
		}

		/// <summary>
		/// A new source is created for each StartUploadAsync call. Connectivity loss and
		/// ViewDisappeared cancel it, and its token reaches the slot wait, each Task.Run, each
		/// upload and the final wait.
		/// </summary>
		private CancellationTokenSource _currentCancellationTokenSource;
		/// <summary>
		/// Caps how many uploads run at once. FastModeCommand can swap it mid-run, so each upload
		/// captures the instance it waited on and releases that same one.
		/// </summary>
		private AsyncSemaphore _semaphoreObject;
		private ViewModelNavigation.PaymentSelectorParam _parameter;

		public FilesUploadViewModel(
			IMvxNavigationService navigationService,
			IAppSettings appSettings,
			IUserDialogs userDialogs,
			IServerDataHolder serverDataHolder,
			IFileUploadManager fileUploadManager,
			ILocalizeService localizeService,
			IAppManager appManager,
			IOptionModuleManager optionModuleManager,
			CommonNavigation commonNavigation,
			INotificationManager notificationManager,
			IOrderManager orderManager,
			IScreenIdleTimerManager screenIdleTimerManager,
		    IConnectivity connectivity,
		    IDeviceInfo deviceInfo,
            MvvmCross.Platform.Core.IMvxMainThreadDispatcher mvxMainThreadDispatcher,
            MvvmCross.Platform.Platform.IMvxTrace mvxTrace,
           IVibrateManager vibrateManager)
		{
			_navigationService = navigationService;
			_appSettings = appSettings;
			_userDialogs = userDialogs;
			_serverDataHolder = serverDataHolder;
			_fileUploadManager = fileUploadManager;
			_localizeService = localizeService;
			_appManager = appManager;
			_optionModuleManager = optionModuleManager;
			_notificationManager = notificationManager;
			_orderManager = orderManager;
			_screenIdleTimerManager = screenIdleTimerManager;
		    _connectivity = connectivity;
		    _deviceInfo = deviceInfo;
            _mvxMainThreadDispatcher = mvxMainThreadDispatcher;
            _mvxTrace = mvxTrace;
            _vibrateManager = vibrateManager;

            CommonNavigation = commonNavigation;

		    Transformations = new List<ITransformation>();
		    FilesUploadedCount = new FilesUploadedCount();

		    // Upload progress feeds Progress, and connectivity changes stop or resume the run.
		    _fileUploadManager.OnProgressChanged += _fileUploadManager_OnProgressChanged;
		    _connectivity.ConnectivityChanged += _connectivity_ConnectivityChanged;

		    // The preview box is square, for example a window height of 900 gives 300 by 300.
		    MaxImageWidth = MaxImageHeight = _appManager.WindowHeight / 3d;
		}

	    /// <summary>
	    /// Any access level other than Internet stops a running upload. The cleared IsRunning ends
	    /// the file loop, and the cancellation ends the final wait in StartUploadAsync. Cancelled
	    /// files keep NotUploaded, so rerunning ViewAppeared on reconnect picks up only what is
	    /// left.
	    /// </summary>
	    private void _connectivity_ConnectivityChanged(Xamarin.Essentials.ConnectivityChangedEventArgs e)
		{
			if (e.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
			{
				if (IsRunning)
				{
					IsRunning = false;

					_screenIdleTimerManager.ReleaseDisplay();

					if (_currentCancellationTokenSource != null)
						_currentCancellationTokenSource.Cancel();
				}
			}
			else
			{
				if (_appSettings.IsInUploadingProcess)
					ViewAppeared();
			}
		}

		private void _fileUploadManager_OnProgressChanged(object sender, FileUploadProgress e)
		{
			// For example, 45 percent becomes 0.45.
			Progress = e.Progress / 100d;
		}

		public override void Prepare(ViewModelNavigation.PaymentSelectorParam parameter)
		{
			_parameter = parameter;
		}

		public override async void ViewAppeared()
		{
			base.ViewAppeared();

            ImageService.Instance.InvalidateMemoryCache();
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);

            // The total counts every file, including ones already uploaded in an earlier run.
            FilesUploadedCount.TotalFilesCount = _parameter.SelectedPhotos.Sum(c => c.Files.Count);
			RaisePropertyChanged(() => FilesUploadedCount);

            // For example, 21 files start in fast mode and 20 start with previews.
            IsFastMode = FilesUploadedCount.TotalFilesCount > 20;

            _appSettings.IsInUploadingProcess = true;
            IsRunning = true;

            _screenIdleTimerManager.ActivateDisplay();

            // Taken before uploading, so the device vibrates only when this run had work to do.
            var hasNotUploaded = _parameter.SelectedPhotos.Any(s => s.Files.Any(w => w.UploadStatus == TransformedFileUploadStatus.NotUploaded));

			await StartUploadAsync();

			// A run stopped by a lost connection keeps the upload flag, so the connectivity handler
			// resumes it.
			if (!IsRunning)
				return;

            // A deferred query: Any and foreach each evaluate it again. Setting a file to
            // NotUploaded inside the loop does not disturb the iteration, because each file is
            // tested before it is yielded.
            var onError = _parameter.SelectedPhotos.SelectMany(s => s.Files.Where(w => w.UploadStatus == TransformedFileUploadStatus.Error));
			if (onError.Any())
			{
			    foreach (var item in onError)
			    {
			        item.UploadStatus = TransformedFileUploadStatus.NotUploaded;
                }

                ImageService.Instance.InvalidateMemoryCache();
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);

                // The retry pass always runs in fast mode, without previews.
                IsFastMode = true;
                await StartUploadAsync();

                if (!IsRunning)
                    return;
			}
			
		    // Reached only when neither pass was interrupted. An interrupted run leaves
		    // IsInUploadingProcess true, so it can resume.
		    await _orderManager.SaveOrderManagerStateAsync();

			_appSettings.IsInUploadingProcess = false;
            IsRunning = false;

            _screenIdleTimerManager.ReleaseDisplay();

            if (hasNotUploaded)
                _vibrateManager.Vibrate();

		    ImageService.Instance.InvalidateMemoryCache();
		    GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
		}

		private async Task StartUploadAsync()
		{
			// A fresh source ensures that a cancellation from an earlier run does not stop a
			// resumed one.
			_currentCancellationTokenSource = new CancellationTokenSource();

		    var throughput = GetUploadingThroughput();

		    _semaphoreObject = new AsyncSemaphore(throughput);
            var manualReset = new AsyncManualResetEvent(false);

			foreach (var item in _parameter.SelectedPhotos)
			{
				// The product's print dimensions serve as the crop ratio. They are set per item,
				// not per file.
				var desiredCropWidthRatio = (double)item.Product.SizeType.PrintWidth;
				var desiredCropHeightRatio = (double)item.Product.SizeType.PrintHeight;

				CurrentOrderItem = item;

				// ToList takes a snapshot, so background tasks that change statuses do not affect
				// this loop.
				var sortedFiles = item.Files.Where(w => w.UploadStatus == TransformedFileUploadStatus.NotUploaded).ToList();
				foreach (var sortedFileInfo in sortedFiles)
				{
					Progress = 0;
					Image = null;
					Transformations.Clear();

					// Checked before each file, so a stop halts the launch of further uploads.
					// Uploads already running end through the cancelled token.
					if (!IsRunning)
						return;

					if(!IsFastMode)
					{
						var fileImageSize = await sortedFileInfo.FileInfo.GetImageSizeAsync();

						// Swaps the ratio when the image and the print differ in orientation, for
						// example a landscape image on a 10 by 15 print. The swap changes the
						// item-level variables, so the next file of the same item is compared
						// against the swapped pair.
						var inRatioTransform = (fileImageSize.Width > fileImageSize.Height && desiredCropWidthRatio < desiredCropHeightRatio) || (fileImageSize.Width < fileImageSize.Height && desiredCropWidthRatio > desiredCropHeightRatio);

						if (inRatioTransform)
						{
							var tmp = desiredCropWidthRatio;
							desiredCropWidthRatio = desiredCropHeightRatio;
							desiredCropHeightRatio = tmp;
						}

						// Example with a 300 by 300 box. A 10 by 15 print gives a ratio of 0.667,
						// below 1, so the width becomes 10 × 300 / 15 = 200. A 15 by 10 print
						// gives 1.5, above 1, so the height becomes 200. Equal ratios keep 300 by
						// 300.
						var desiredCropRatio = desiredCropWidthRatio / desiredCropHeightRatio;
						var maximumCropRatio = MaxImageWidth / MaxImageHeight;

						ImageWidth = MaxImageWidth;
						ImageHeight = MaxImageHeight;
						if (maximumCropRatio > desiredCropRatio)
						{
							ImageWidth = desiredCropWidthRatio * MaxImageHeight / desiredCropHeightRatio;
						}
						else if (maximumCropRatio < desiredCropRatio)
						{
							ImageHeight = desiredCropHeightRatio * MaxImageWidth / desiredCropWidthRatio;
						}


						// With fields, the whole image is fitted inside the box. Without them, it
						// fills the box and the file's own transformations apply.
						if (sortedFileInfo.CropWithFields)
						{
							ImageAspect = Aspect.AspectFit;
						}
						else
						{
							ImageAspect = Aspect.AspectFill;
							Transformations = sortedFileInfo.GetTransformations();
						}

						Image = sortedFileInfo.FileInfo;
						// Keeps the preview on screen for 250 ms before the upload waits for a
						// slot.
						await Task.Delay(250);
					}

					var thisSemaphoreObject = _semaphoreObject;
					try
					{
						// A cancelled wait throws here and is swallowed. With the token already
						// cancelled, Task.Run below does not start its delegate, and the next
						// iteration's IsRunning check ends the loop.
						await thisSemaphoreObject.WaitAsync(_currentCancellationTokenSource.Token);
					}
					catch(TaskCanceledException)
					{

					}

					// Not awaited. Completion is tracked through file statuses and manualReset
					// instead.
					Task.Run(async () =>
					{
						try
						{
                            try
                            {
                                await Task.Delay(100);

                                // A false result marks the file as Error, and a true result marks
                                // it as Uploaded.
                                var uploadResult = await _fileUploadManager.UploadAsync(sortedFileInfo, item.Product.IsOriginalFileRequired, _currentCancellationTokenSource.Token);

                                sortedFileInfo.UploadStatus = uploadResult ? TransformedFileUploadStatus.Uploaded : TransformedFileUploadStatus.Error;
                            }
                            catch (TaskCanceledException)
                            {
                                // A cancelled upload leaves the status at NotUploaded, so a later
                                // run uploads the file again.
                                _mvxTrace.Trace(MvvmCross.Platform.Platform.MvxTraceLevel.Diagnostic, "FileUploadManager.PostFileAsync", "Uploads has aboarted");
                            }
                            catch (OperationCanceledException)
                            {
                                _mvxTrace.Trace(MvvmCross.Platform.Platform.MvxTraceLevel.Diagnostic, "FileUploadManager.PostFileAsync", "Uploads has aboarted");
                            }
                            catch (Exception ex)
                            {
                                // Any other failure is logged before the retry below.
                                _mvxTrace.Trace(MvvmCross.Platform.Platform.MvxTraceLevel.Error, "FilesUpload", ex.Message, ex);

                                ImageService.Instance.InvalidateMemoryCache();
                                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);

                                // After a failure the cache is cleared and a 2.5 s pause precedes
                                // the single retry; only a failure of that retry, or a false
                                // result, marks the file as Error.
                                await Task.Delay(2500);

                                try
                                {
                                    var uploadResult = await _fileUploadManager.UploadAsync(sortedFileInfo, item.Product.IsOriginalFileRequired, _currentCancellationTokenSource.Token);

                                    sortedFileInfo.UploadStatus = uploadResult ? TransformedFileUploadStatus.Uploaded : TransformedFileUploadStatus.Error;
                                }
                                catch (TaskCanceledException)
                                {
                                    _mvxTrace.Trace(MvvmCross.Platform.Platform.MvxTraceLevel.Diagnostic, "FilesUpload", "Uploads has aboarted");
                                }
                                catch (OperationCanceledException)
                                {
                                    _mvxTrace.Trace(MvvmCross.Platform.Platform.MvxTraceLevel.Diagnostic, "FilesUpload", "Uploads has aboarted");
                                }
                                catch (FileNotUploadedException ex2)
                                {
                                    _mvxTrace.Trace(MvvmCross.Platform.Platform.MvxTraceLevel.Error, "FilesUpload FileNotUploadedException", ex2.Message, ex2);

                                    // Error counts as finished in IsFinishedUploadingProcess, so
                                    // one failed file does not keep StartUploadAsync waiting
                                    // forever.
                                    sortedFileInfo.UploadStatus = TransformedFileUploadStatus.Error;

                                    await _userDialogs.AlertAsync(_localizeService.Translate("FileUpload_UnexpectedError"));
                                }
                                catch (Exception ex3)
                                {
                                    _mvxTrace.Trace(MvvmCross.Platform.Platform.MvxTraceLevel.Error, "FilesUpload UnknownException", ex3.Message, ex3);

                                    sortedFileInfo.UploadStatus = TransformedFileUploadStatus.Error;

                                    await _userDialogs.AlertAsync(_localizeService.Translate("FileUpload_UnexpectedError"));
                                }
                            }
                        }
                        finally
                        {
                            // Runs for every started upload, whatever the outcome, so the captured
                            // slot is always returned. The recount reads all statuses again, so
                            // the order in which uploads finish does not matter.
                            ImageService.Instance.InvalidateMemoryCache();

                            thisSemaphoreObject.Release();

                            _mvxMainThreadDispatcher.RequestMainThreadAction(async () =>
                            {
                                // The main-thread callback recounts Uploaded files and sets the
                                // event once IsFinishedUploadingProcess holds.
                                FilesUploadedCount.UploadedFilesCount = _parameter.SelectedPhotos.Sum(c => c.Files.Where(w => w.UploadStatus == TransformedFileUploadStatus.Uploaded).Count());
                                RaisePropertyChanged(() => FilesUploadedCount);

                                if (IsFinishedUploadingProcess())
                                    manualReset.Set();
                            }, true);
                        }
                    }, _currentCancellationTokenSource.Token);
				}

				// Saves the state after items at index 10, 20, 30 and so on. Index 0 is excluded
				// by the idx > 0 test.
				var idx = _parameter.SelectedPhotos.IndexOf(item);
				if (idx % 10 == 0 && idx > 0)
				{
					await _orderManager.SaveOrderManagerStateAsync();
			    }

                // Includes only the uploads that have finished so far. The completion callbacks
                // update the count again later.
                FilesUploadedCount.UploadedFilesCount = _parameter.SelectedPhotos.Sum(c => c.Files.Where(w => w.UploadStatus == TransformedFileUploadStatus.Uploaded).Count());
                RaisePropertyChanged(() => FilesUploadedCount);
            }

            // Needed when no upload was launched or all of them finished already. Otherwise no
            // callback would set the event, and the wait would hang.
            if (IsFinishedUploadingProcess())
                manualReset.Set();

            // If uploads are cancelled before every file reaches Uploaded or Error, the
            // cancellation ends this wait.
            await Task.WhenAny(manualReset.WaitAsync(), Task.Delay(Timeout.Infinite, _currentCancellationTokenSource.Token));
		}

		/// <summary>
		/// Any file still NotUploaded makes this false. With no items, or items with no files, All
		/// returns true.
		/// </summary>
		private bool IsFinishedUploadingProcess()
		{
			return
				_parameter.SelectedPhotos.All(
					c => c.Files.All(w => w.UploadStatus == TransformedFileUploadStatus.Uploaded || w.UploadStatus == TransformedFileUploadStatus.Error));
		}

		/// <summary>
		/// Stops and cancels, but keeps IsInUploadingProcess. A later Internet connection can then
		/// restart the upload through the connectivity handler.
		/// </summary>
		public override void ViewDisappeared()
		{
			base.ViewDisappeared();
			IsRunning = false;
			if (_currentCancellationTokenSource != null)
				_currentCancellationTokenSource.Cancel();
		}

		/// <summary>
		/// Clears the upload flag before closing, so a reconnect does not restart the upload. The
		/// token is not cancelled here.
		/// </summary>
		public bool OnBackButtonPressed()
		{
            _appSettings.IsInUploadingProcess = false;
            this.Close();
            return true;
		}

		/// <summary>
		/// Builds a new command on each read, which passes the same parameter on to payment method
		/// selection.
		/// </summary>
		public ICommand OkCommand
		{
			get
			{
				return new MvxAsyncCommand(async () =>
				{
					await _navigationService.Navigate<PaymentMethodSelectorViewModel, ViewModelNavigation.PaymentSelectorParam>(_parameter);
				});
			}
		}

		/// <summary>
		/// Toggles the mode and swaps in a semaphore sized for it. Uploads holding or awaiting the
		/// old semaphore keep it, and files reached after the swap use the new one.
		/// </summary>
		public ICommand FastModeCommand
		{
			get
			{
				return new MvxCommand(() =>
				{
				    IsFastMode = !IsFastMode;

				    var throughput = GetUploadingThroughput();

				    _semaphoreObject = new AsyncSemaphore(throughput);
				});
			}
		}

	    /// <summary>
	    /// Without fast mode, 1 upload runs at a time. In fast mode, Tablet allows 3, or 2 on
	    /// Android with a major version below 7, Desktop allows 4, and any other idiom allows 2.
	    /// </summary>
	    private int GetUploadingThroughput()
	    {
	        var throughput = 1;

	        if(IsFastMode)
	        {
	            switch (_deviceInfo.Idiom)
	            {
	                case "Tablet":
	                    throughput = 3;

	                    if(_deviceInfo.Platform == "Android" && _deviceInfo.VersionNumber.Major < 7)
	                        throughput = 2;

	                    break;
	                case "Desktop":
	                    throughput = 4;
	                    break;
	                default:
	                    throughput = 2;
	                    break;
	            }

	            
	        }

	        return throughput;
	    }
    }
}
