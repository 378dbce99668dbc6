/*
 * Lets the user set up one photo as an item of an order (quantity, paid options and discounts,
 * crop settings) and hands the resulting OrderItemModel back to the caller when it closes. Prepare
 * stores the navigation parameter and decides whether an existing file is being edited. PostStart
 * then builds the option list through SetProduct and sizes the image. The toggle command runs
 * option modules or dialogs, and the crop command round-trips the crop screen, with
 * SetTransformations turning crop values into image transformations. OkCommand validates the
 * choices, writes crop values and selected options into the current or a new order item, and
 * closes with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using FFImageLoading;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using Renrador.Mobile.Core.Behaviors;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.OptionModules;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using Renrador.Mobile.Core.ViewModels.Interfaces;
using Renrador.Mobile.Core.ViewModels.Navigation;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.ViewModels
{
    public partial class OrderAddItemViewModel : BaseViewModel<ViewModelNavigation.SelectedPhotoViewModelParam, OrderItemModel>, IBackButtonViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        private readonly IServerDataHolder _serverDataHolder;
        private readonly IFileUploadManager _fileUploadManager;
        private readonly ILocalizeService _localizeService;
        private readonly IAppManager _appManager;
        private readonly IOptionModuleManager _optionModuleManager;
        private CommonNavigation _commonNavigation;
        /// <summary>
        /// Set by Prepare; TotalPrice, CurrentPricePreviewTitle, SetProduct and OkCommand
        /// dereference it and its Product without null checks, so they rely on Prepare having
        /// received a filled parameter.
        /// </summary>
        private ViewModelNavigation.SelectedPhotoViewModelParam _parameter;
        /// <summary>
        /// Starts as an empty collection so OnlyOptions, HasOptions and OptionsPrice can be read
        /// before SetProduct assigns the real list.
        /// </summary>
        private MvxObservableCollection<SelectedOption> _options = new MvxObservableCollection<SelectedOption>();
        private IFileInfo _image;
        private int _count;
        private int _minCount;
        private bool _isEditMode;
        private bool _isShowOptions;
        private bool _isShowDiscounts;
        private bool _isCropped;
        /// <summary>
        /// SetWithFields and SetTransformations change this list in place, so the reference never
        /// changes; they raise a change for Image instead to make the view reload with the new
        /// list.
        /// </summary>
        private List<ITransformation> _transformations;
        private double _dpi;
        private double _maxScale;
        private string _numberInTheSet;
        private bool _imageIsLoading;
        private Aspect _imageAspect;
        private double _imageWidth;
        private double _imageHeight;
        private bool _cropWithFields;
        private double _cropWidth;
        private double _cropHeight;
        private double _cropRotation;
        private double _cropScale;
        private double _cropXOffset;
        private double _cropYOffset;

        #region VM props

        public CommonNavigation CommonNavigation
        {
            get => _commonNavigation;
            private set
            {
                if (Equals(_commonNavigation, value)) return;
                _commonNavigation = value;
                RaisePropertyChanged(() => CommonNavigation);
            }
        }

        public IFileInfo Image
        {
            get => _image;
            set
            {
                if (Equals(_image, value)) return;
                _image = value;
                RaisePropertyChanged(() => Image);
            }
        }

        public int Count
        {
            get => _count;
            set
            {
                if (_count == value) return;
                _count = value;
                // TotalPrice is computed from Count, so its change is raised as well.
                RaisePropertyChanged(() => TotalPrice);
                RaisePropertyChanged(() => Count);
            }
        }

        public int MinCount
        {
            get => _minCount;
            set
            {
                if (_minCount == value) return;
                _minCount = value;
                RaisePropertyChanged(() => MinCount);
            }
        }


        public bool IsEditMode
        {
            get => _isEditMode;
            set
            {
                if (_isEditMode == value) return;
                _isEditMode = value;
                RaisePropertyChanged(() => IsEditMode);
            }
        }

        /// <summary>
        /// False when the parameter or its product is null, and false for any QuantitySet other
        /// than 1.
        /// </summary>
        public bool IsSingleItemMode => _parameter?.Product?.QuantitySet == 1;

        public ProductViewModel Product => _parameter?.Product;

        public bool IsShowOptions
        {
            get => _isShowOptions;
            set
            {
                if (_isShowOptions == value) return;
                _isShowOptions = value;
                RaisePropertyChanged(() => ShowOptions);
                RaisePropertyChanged(() => IsShowOptions);
            }
        }

        public bool IsShowDiscounts
        {
            get => _isShowDiscounts;
            set
            {
                if (_isShowDiscounts == value) return;
                _isShowDiscounts = value;
                RaisePropertyChanged(() => ShowDiscounts);
                RaisePropertyChanged(() => IsShowDiscounts);
            }
        }

        public bool HasOptions => OnlyOptions.Any();
        public bool HasDiscounts => OnlyDiscounts.Any();

        public bool IsCropped
        {
            get => _isCropped;
            set
            {
                if (_isCropped == value) return;
                _isCropped = value;
                RaisePropertyChanged(() => IsCropped);
            }
        }

        public List<ITransformation> Transformations
        {
            get => _transformations;
            set
            {
                if (Equals(_transformations, value)) return;
                _transformations = value;
                RaisePropertyChanged(() => Transformations);
            }
        }

        public double Dpi
        {
            get => _dpi;
            set
            {
                if (_dpi == value) return;
                _dpi = value;
                RaisePropertyChanged(() => Dpi);
            }
        }

        public double MaxScale
        {
            get => _maxScale;
            set
            {
                if (_maxScale == value) return;
                _maxScale = value;
                RaisePropertyChanged(() => MaxScale);
            }
        }

        public string NumberInTheSet
        {
            get => _numberInTheSet;
            set
            {
                if (string.Equals(_numberInTheSet, value, StringComparison.Ordinal)) return;
                _numberInTheSet = value;
                RaisePropertyChanged(() => NumberInTheSet);
            }
        }

        /// <summary>
        /// Derived from IsBusy and ImageIsLoading, which is why both of their setters raise a
        /// change for this property.
        /// </summary>
        public bool IsEnabledAddButton => !IsBusy && !ImageIsLoading;

        /// <summary>
        /// Unlike the other setters there is no equality check, so every assignment, even of the
        /// same value, also notifies IsEnabledAddButton.
        /// </summary>
        public override bool IsBusy
        {
            get => base.IsBusy;
            set
            {
                base.IsBusy = value;
                RaisePropertyChanged(() => IsEnabledAddButton);
            }
        }

        public bool ImageIsLoading
        {
            get => _imageIsLoading;
            set
            {
                if (_imageIsLoading == value) return;
                _imageIsLoading = value;
                RaisePropertyChanged(() => IsEnabledAddButton);
                RaisePropertyChanged(() => ImageIsLoading);
            }
        }

        public Aspect ImageAspect
        {
            get => _imageAspect;
            set
            {
                if (_imageAspect == value) return;
                _imageAspect = value;
                RaisePropertyChanged(() => ImageAspect);
            }
        }

        public double ImageWidth
        {
            get => _imageWidth;
            set
            {
                if (_imageWidth == value) return;
                _imageWidth = value;
                RaisePropertyChanged(() => ImageWidth);
            }
        }

        public double ImageHeight
        {
            get => _imageHeight;
            set
            {
                if (_imageHeight == value) return;
                _imageHeight = value;
                RaisePropertyChanged(() => ImageHeight);
            }
        }

        public bool CropWithFields
        {
            get => _cropWithFields;
            set
            {
                if (_cropWithFields == value) return;
                _cropWithFields = value;
                RaisePropertyChanged(() => CropWithFields);
            }
        }

        public double CropWidth
        {
            get => _cropWidth;
            set
            {
                if (_cropWidth == value) return;
                _cropWidth = value;
                RaisePropertyChanged(() => CropWidth);
            }
        }

        public double CropHeight
        {
            get => _cropHeight;
            set
            {
                if (_cropHeight == value) return;
                _cropHeight = value;
                RaisePropertyChanged(() => CropHeight);
            }
        }

        public double CropRotation
        {
            get => _cropRotation;
            set
            {
                if (_cropRotation == value) return;
                _cropRotation = value;
                RaisePropertyChanged(() => CropRotation);
            }
        }

        public double CropScale
        {
            get => _cropScale;
            set
            {
                if (_cropScale == value) return;
                _cropScale = value;
                RaisePropertyChanged(() => CropScale);
            }
        }

        public double CropXOffset
        {
            get => _cropXOffset;
            set
            {
                if (_cropXOffset == value) return;
                _cropXOffset = value;
                RaisePropertyChanged(() => CropXOffset);
            }
        }

        public double CropYOffset
        {
            get => _cropYOffset;
            set
            {
                if (_cropYOffset == value) return;
                _cropYOffset = value;
                RaisePropertyChanged(() => CropYOffset);
            }
        }



        /// <summary>
        /// The setter unsubscribes from the old items, swaps the collection, raises every derived
        /// property, and subscribes to the new items so that any later change on an option
        /// recomputes TotalPrice. Only items present at assignment are subscribed; items added to
        /// the collection afterwards are not watched.
        /// </summary>
        public MvxObservableCollection<SelectedOption> Options
        {
            get => _options;
            set
            {
                if (Equals(_options, value)) return;
                if (_options != null)
                {
                    foreach (SelectedOption option in _options)
                    {
                        option.PropertyChanged -= Option_PropertyChanged;
                    }
                }

                _options = value;
                RaisePropertyChanged(() => OnlyOptions);
                RaisePropertyChanged(() => HasOptions);
                RaisePropertyChanged(() => OnlyDiscounts);
                RaisePropertyChanged(() => HasDiscounts);
                RaisePropertyChanged(() => OptionRowsHeight);
                RaisePropertyChanged(() => OptionsPrice);
                RaisePropertyChanged(() => TotalPrice);
                RaisePropertyChanged(() => Options);
                foreach (SelectedOption option in _options)
                {
                    option.PropertyChanged += Option_PropertyChanged;
                }
                RaisePropertyChanged(() => OptionRowsHeight);
                RaisePropertyChanged(() => TotalPrice);
            }
        }
        /// <summary>
        /// Options are split by the sign of the option price: zero or positive counts as an option,
        /// negative as a discount. Each read builds a new collection, so changes made to the
        /// returned collection do not reach Options.
        /// </summary>
        public MvxObservableCollection<SelectedOption> OnlyOptions => new MvxObservableCollection<SelectedOption>(Options.Where(w => w.Option.Price >= 0).ToList());
        public MvxObservableCollection<SelectedOption> OnlyDiscounts => new MvxObservableCollection<SelectedOption>(Options.Where(w => w.Option.Price < 0).ToList());
        #endregion

        public event EventHandler ScrollToOptionEvent;
        public event EventHandler ScrollToDiscountEvent;

        #region Constructors and overrides

        /// <summary>
        /// Count starts equal to MinCount, which is 1; for a new item SetProduct later replaces
        /// MinCount with the product's value.
        /// </summary>
        public OrderAddItemViewModel(IMvxNavigationService navigationService, IAppSettings appSettings,
            IUserDialogs userDialogs, IServerDataHolder serverDataHolder, IFileUploadManager fileUploadManager,
            ILocalizeService localizeService, IAppManager appManager, IOptionModuleManager optionModuleManager,
            CommonNavigation commonNavigation)
        {
            _navigationService = navigationService;
            _appSettings = appSettings;
            _userDialogs = userDialogs;
            _serverDataHolder = serverDataHolder;
            _fileUploadManager = fileUploadManager;
            _localizeService = localizeService;
            _appManager = appManager;
            _optionModuleManager = optionModuleManager;
            CommonNavigation = commonNavigation;
            MinCount = 1;
            Count = MinCount;

            Transformations = new List<ITransformation>();
        }

        #endregion

        /// <summary>
        /// Raised for any property of any subscribed option, since OptionsPrice sums the prices of
        /// selected options and so can change with any of them.
        /// </summary>
        private void Option_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(() => TotalPrice);
        }

        /// <summary>
        /// Expects a CommandParameterEventArgs whose CommandParameter is a SelectedOption and whose
        /// EventArgs is a ToggledEventArgs; any other shape is ignored. Switching off clears the
        /// value. Switching on runs the option module when an ImplementationType is set, or
        /// otherwise the Boolean or String handling below.
        /// </summary>
        public ICommand OnOptionToggledCommandAsync
        {
            get
            {
                return new MvxAsyncCommand<object>(async val =>
                {
                    var data = val as CommandParameterEventArgs;
                    if (data == null) return;

                    var selectedOption = data.CommandParameter as SelectedOption;
                    var eventArgs = data.EventArgs as ToggledEventArgs;
                    if (selectedOption == null || eventArgs == null) return;

                    if (!eventArgs.Value)
                    {
                        // Clearing Value deselects the option; for the WithFields type the image
                        // also goes back to fill mode without fields.
                        selectedOption.Value = null;
                        switch (selectedOption.Option.ImplementationType)
                        {
                            case "WithFields":
                                SetWithFields(false);
                                break;
                        }
                        return;
                    }


                    // The module is created from the ImplementationType name and its result
                    // becomes the option value. IsBusy is held during the await so the add button
                    // stays disabled.
                    if (!string.IsNullOrEmpty(selectedOption.Option.ImplementationType))
                    {
                        var optionModule = _optionModuleManager.Create(selectedOption.Option.ImplementationType);
                        IsBusy = true;
                        selectedOption.Value = await optionModule.RunAsync(selectedOption.Option);
                        IsBusy = false;
                        // IsSelected is raised explicitly because the module result may leave the
                        // option unselected, and the switch must show that.
                        selectedOption.RaisePropertyChanged(() => selectedOption.IsSelected);

                        switch (selectedOption.Option.ImplementationType)
                        {
                            case "WithFields":
                                // The WithFields module result is read as a bool that chooses
                                // fit-with-fields or fill.
                                SetWithFields((bool)selectedOption.Value);
                                break;
                            // The result carries a canvas size in millimetres that is written into
                            // the product print size before the image is sized again. A null
                            // result leaves the size unchanged.
                            case "RequestSizeCanvas":
                                if (selectedOption.Value != null)
                                {
                                    var width = RequestSizeCanvasOptionModule.GetWidthMm(selectedOption.Value);
                                    var height = RequestSizeCanvasOptionModule.GetHeightMm(selectedOption.Value);
                                    await SetImageSizeAsync(width, height);
                                }

                                break;
                        }

                        return;
                    }

                    // Reached only when switching on, because the off case returned earlier, so
                    // Value is set to true. A non-empty description is first shown as an alert.
                    if (selectedOption.Option.Type == ProductOptionViewModelType.Boolean)
                    {
                        if (!string.IsNullOrEmpty(selectedOption.Option.Description))
                        {
                            await _userDialogs.AlertAsync(selectedOption.Option.Description);
                        }

                        selectedOption.Value = eventArgs.Value;
                        return;
                    }

                    if (selectedOption.Option.Type == ProductOptionViewModelType.String)
                    {
                        // A localized default prompt is used when the option has no description.
                        // Cancelling or entering an empty string clears the value, and raising
                        // IsSelected afterwards lets the switch turn back off.
                        var result = await _userDialogs.PromptAsync(selectedOption.Option.Description ?? _localizeService.Translate("SelectedPhoto_StringOptionDefaultDescription"), inputType: InputType.Default);
                        if (!result.Ok || string.IsNullOrEmpty(result.Value))
                        {
                            selectedOption.Value = null;
                        }
                        else
                        {
                            selectedOption.Value = result.Value;
                        }

                        selectedOption.RaisePropertyChanged(() => selectedOption.IsSelected);
                    }

                });
            }
        }
        /// <summary>
        /// Each option row is 47 units tall; for example, 3 options give 141. A null Options gives
        /// 0.
        /// </summary>
        public int OptionRowsHeight => Options != null ? Options.Count * 47 : 0;

        /// <summary>
        /// Discounts have negative prices and so reduce the sum; a selected option of 50 and a
        /// selected discount of -20 give 30.
        /// </summary>
        public double OptionsPrice => Options.Where(w => w.IsSelected).Select(s => s.Option.Price).Sum();
        public double TotalPrice
        {
            get
            {
                // For a product sold in sets (QuantitySet not 1) whose current order item already
                // holds files, only the options price is returned, leaving out Price * Count.
                if (_parameter.Product.QuantitySet != 1
                    && _parameter.CurrentOrderItem != null 
                    && _parameter.CurrentOrderItem.Files.Any())
                {
                    return OptionsPrice;
                }

                // Example: Price 10, Count 3 and OptionsPrice 30 give 60.
                return _parameter.Product.Price * Count + OptionsPrice;
            }
        }
        public string CurrentPricePreviewTitle => _parameter.Product.PrintType.Name;

        /// <summary>
        /// Edit mode means the current order item already contains a file whose FileId matches the
        /// image being shown; with no current item it is false.
        /// </summary>
        public override void Prepare(ViewModelNavigation.SelectedPhotoViewModelParam parameter)
        {
            _parameter = parameter;
            Image = _parameter?.FileInfo;
            IsEditMode = _parameter?.CurrentOrderItem != null &&
                         _parameter.CurrentOrderItem.Files.Any(a => a.FileInfo.FileId == Image.FileId);
        }

        /// <summary>
        /// async void, so callers cannot await it. IsBusy covers building the options and sizing
        /// the image, in that order.
        /// </summary>
        public override async void PostStart()
        {
            base.PostStart();
            IsBusy = true;
            SetProduct();
            await SetImageSizeAsync();
            IsBusy = false;
        }

        /// <summary>
        /// Edit mode restores Count and lists every product option sorted by Sorting, converting
        /// each stored file option value for this file. New mode lists only Boolean and String
        /// options, with no values.
        /// </summary>
        private void SetProduct()
        {
            if (IsEditMode)
            {
                Count = _parameter.CurrentOrderItem.Count;
                var fileOptions = _parameter.CurrentOrderItem.FileOptions.Where(w => w.FileId == _parameter.FileInfo.FileId);

                var selectedOptions = _parameter.Product.Options.OrderBy(o => o.Sorting).Select(s => new SelectedOption
                {
                    Option = s,
                    Value = s.ConvertOptionValue(fileOptions.SingleOrDefault(ss => ss.ProductOptionId == s.Id)?.Value)
                });
                Options = new MvxObservableCollection<SelectedOption>(selectedOptions);
            }
            else
            {
                MinCount = _parameter.Product.MinCount;
                // Count is pulled up to MinCount when it is not a multiple of it; for example,
                // MinCount 4 and Count 1 give 1 % 4 = 1, so Count becomes 4. MinCount must be
                // non-zero here or the modulo throws.
                if (Count % MinCount != 0)
                {
                    Count = MinCount;
                }

                var selectedOptions = _parameter.Product.Options.Where(w => w.Type == ProductOptionViewModelType.Boolean || w.Type == ProductOptionViewModelType.String).OrderBy(o => o.Sorting)
                    .Select(s => new SelectedOption
                    {
                        Option = s,
                    });
                Options = new MvxObservableCollection<SelectedOption>(selectedOptions);
            }

            // The panels start expanded when an option or discount is already selected, which
            // happens only in edit mode because new options carry no values.
            IsShowOptions = OnlyOptions.Any(a => a.IsSelected);
            IsShowDiscounts = OnlyDiscounts.Any(a => a.IsSelected);

            // NumberInTheSet is 1 for a new order item. When adding to an item with 2 files it is
            // 3, and for an already stored file it is that file's Sorting plus 1.
            var fileInfo = _parameter.CurrentOrderItem
                ?.Files.FirstOrDefault(f => f.FileInfo.FileId == _parameter.FileInfo.FileId);

            if (_parameter.CurrentOrderItem == null)
            {
                NumberInTheSet = string.Format(_localizeService.Translate("OrderAddItem_NumberInTheSet"), 1);
            }
            else
            {
                if (fileInfo == null)
                {
                    NumberInTheSet = string.Format(_localizeService.Translate("OrderAddItem_NumberInTheSet"), _parameter.CurrentOrderItem.Files.Count + 1);
                }
                else
                {
                    NumberInTheSet = string.Format(_localizeService.Translate("OrderAddItem_NumberInTheSet"), fileInfo.Sorting + 1);
                }
            }

            // Raised again unconditionally so bindings refresh even if the setters above saw no
            // change.
            RaisePropertyChanged(() => IsShowOptions);
            RaisePropertyChanged(() => IsShowDiscounts);
        }

        public ICommand CancelAndBackCommand
        {
            get
            {
                return new MvxAsyncCommand(async () =>
                {
                    await CloseWithClearing(null);
                });
            }
        }

        /// <summary>
        /// Starts the cancel command and returns true; Execute returns before the asynchronous
        /// close completes.
        /// </summary>
        public bool OnBackButtonPressed()
        {
            CancelAndBackCommand.Execute(null);
            return true;
        }

        /// <summary>
        /// Image is cleared, raising its change, before Close passes the model back.
        /// CancelAndBackCommand passes null to signal that nothing was chosen.
        /// </summary>
        private Task CloseWithClearing(OrderItemModel model)
        {
            Image = null;
            return Close(model);
        }

        public ICommand OkCommand
        {
            get
            {
                return new MvxAsyncCommand(async () =>
                {
                    // Checks run in order: required options first, then the low-DPI confirmation,
                    // and only then is the order item written. Each failed check opens the options
                    // panel and stops.
                    var unselectedRequiredOption = Options.FirstOrDefault(a => a.Option.IsRequired && !a.IsSelected);
                    if (unselectedRequiredOption != null)
                    {
                        await _userDialogs.AlertAsync(string.Format(_localizeService.Translate("OrderAddItem_OptionIsRequiredAlert"), unselectedRequiredOption.Option.Name));
                        IsShowOptions = true;
                        return;
                    }

                    if (Dpi < LowDpi)
                    {
                        // Selecting a ManualQualityImprovement option skips the low-DPI
                        // confirmation.
                        if (!Options.Any(a => a.IsSelected && a.Option.ImplementationType == "ManualQualityImprovement"))
                        {
                            var message = _localizeService.Translate("OrderAddItem_LowDPIWarning");
                            var okButtonTxt = _localizeService.Translate("Ok");
                            var cancelTxt = _localizeService.Translate("Cancel");
                            if (!await _userDialogs.ConfirmAsync(message, okText: okButtonTxt, cancelText: cancelTxt))
                            {
                                IsShowOptions = true;
                                return;
                            }
                        }
                    }

                    IsBusy = true;
                    // The current order item is reused when there is one. A file not yet in it is
                    // appended with Sorting equal to the file count before adding, so the first
                    // file gets 0.
                    var orderItem = _parameter.CurrentOrderItem ?? new OrderItemModel();
                    var sortedFileInfo = orderItem.Files.SingleOrDefault(a => a.FileInfo.FileId == Image.FileId);
                    if (sortedFileInfo == null)
                    {
                        sortedFileInfo = new TransformedFileInfo(Image)
                        {
                            Sorting = orderItem.Files.Count
                        };
                        orderItem.Files.Add(sortedFileInfo);
                    }

                    sortedFileInfo.CropWithFields = CropWithFields;
                    sortedFileInfo.CropWidth = CropWidth;
                    sortedFileInfo.CropHeight = CropHeight;
                    sortedFileInfo.CropScale = CropScale;
                    sortedFileInfo.CropRotation = CropRotation;
                    sortedFileInfo.CropXOffset = CropXOffset;
                    sortedFileInfo.CropYOffset = CropYOffset;
                    // Upload status is reset to NotUploaded on every save, edits included.
                    sortedFileInfo.UploadStatus = TransformedFileUploadStatus.NotUploaded;
                    // The cast truncates, so 249.9 becomes 249.
                    sortedFileInfo.Dpi = (int)Dpi;


                    // The query is lazy and runs at AddRange; a null option value stays null
                    // instead of becoming a string.
                    var fileOptions = Options.Where(o => o.IsSelected).Select(s => new FileOptionViewModel
                    {
                        FileId = sortedFileInfo.FileInfo.FileId,
                        ProductOptionId = s.Option.Id,
                        Value = s.Value?.ToString()
                    });

                    orderItem.Count = Count;
                    orderItem.Product = _parameter.Product;
                    // All earlier options of this file are removed before the current selection is
                    // added, so a saved file never keeps deselected options.
                    orderItem.FileOptions.RemoveAll(r => r.FileId == sortedFileInfo.FileInfo.FileId);
                    orderItem.FileOptions.AddRange(fileOptions);
                    IsBusy = false;
                    await CloseWithClearing(orderItem);
                });
            }
        }

        public ICommand RemoveOrderItemCommand
        {
            get
            {
                return new MvxAsyncCommand(async () =>
                {
                    // The returned model carries only Deleted = true.
                    await CloseWithClearing(new OrderItemModel { Deleted = true });
                });
            }
        }

        public ICommand DpiInfoCommand
        {
            get
            {
                return new MvxAsyncCommand(async () =>
                {
                    // Bands: 300 and above is great, 250 to 299 good, 190 to 249 acceptable, 150
                    // to 189 medium, 94 to 149 poor, and below 94 not acceptable. Every integer
                    // falls in exactly one band, so the plain "DPI n" text is always replaced; for
                    // example, 200 gives the acceptable text.
                    var dpi = (int)Dpi;
                    var message = "DPI " + dpi;
                    if (dpi >= 300)
                    {
                        message = string.Format(_localizeService.Translate("OrderAddItem_DpiInfoGreat"), dpi);
                    }
                    if (250 <= dpi && dpi < 300)
                    {
                        message = string.Format(_localizeService.Translate("OrderAddItem_DpiInfoGood"), dpi);
                    }
                    if (190 <= dpi && dpi < 250)
                    {
                        message = string.Format(_localizeService.Translate("OrderAddItem_DpiInfoAcceptable"), dpi);
                    }
                    if (150 <= dpi && dpi < 190)
                    {
                        message = string.Format(_localizeService.Translate("OrderAddItem_DpiInfoMedium"), dpi);
                    }
                    if (94 <= dpi && dpi < 150)
                    {
                        message = string.Format(_localizeService.Translate("OrderAddItem_DpiInfoPoor"), dpi);
                    }
                    if (94 > dpi)
                    {
                        message = string.Format(_localizeService.Translate("OrderAddItem_DpiInfoNotAcceptable"), dpi);
                    }
                    await _userDialogs.AlertAsync(message);
                });
            }
        }

        /// <summary>
        /// Opening the options panel closes the discounts panel and raises ScrollToOptionEvent with
        /// null sender and arguments; closing it touches nothing else.
        /// </summary>
        public ICommand ShowOptions
        {
            get
            {
                return new MvxCommand(() =>
                {
                    IsShowOptions = !IsShowOptions;

                    if (IsShowOptions)
                    {
                        IsShowDiscounts = false;
                        ScrollToOptionEvent?.Invoke(null, null);
                    }
                });
            }
        }

        /// <summary>
        /// Mirrors ShowOptions: opening discounts closes options and raises ScrollToDiscountEvent.
        /// </summary>
        public ICommand ShowDiscounts
        {
            get
            {
                return new MvxCommand(() =>
                {
                    IsShowDiscounts = !IsShowDiscounts;

                    if (IsShowDiscounts)
                    {
                        IsShowOptions = false;
                        ScrollToDiscountEvent?.Invoke(null, null);
                    }
                });
            }
        }

        /// <summary>
        /// Writes the size into the product's SizeType object, which is shared through
        /// _parameter.Product, so later sizing uses it, and then sizes the image again.
        /// </summary>
        private async Task SetImageSizeAsync(int width, int height)
        {
            _parameter.Product.SizeType.PrintWidth = width;
            _parameter.Product.SizeType.PrintHeight = height;
            await SetImageSizeAsync();
        }

        /// <summary>
        /// Fields use AspectFit and no fields use AspectFill. Going from fields to no fields resets
        /// CropScale to 1. Any existing transformations are dropped and Image is re-raised so the
        /// view reloads without them.
        /// </summary>
        private void SetWithFields(bool withFields)
        {
            ImageAspect = withFields ? Aspect.AspectFit : Aspect.AspectFill;
            if (CropWithFields && !withFields)
            {
                CropScale = 1;
            }

            CropWithFields = withFields;

            if (Transformations.Any())
            {
                Transformations.Clear();
                RaisePropertyChanged(() => Image);
            }
        }

        /// <summary>
        /// Single throws unless exactly one option has the WithFields type. The panel stays open
        /// when the option was already on; otherwise it opens only when fields are being turned on.
        /// </summary>
        private void SetWithFieldsOption(bool withFields)
        {
            var fieldOption = Options.Single(s => s.Option.ImplementationType == "WithFields");

            IsShowOptions = fieldOption.Value != null && (bool)fieldOption.Value ? true : withFields;

            fieldOption.Value = withFields;
        }

        /// <summary>
        /// async void, called after crop values change. With fields and a WithFields option, the
        /// image is shown fitted and the option is switched on. Otherwise fields are turned off and
        /// the rotate and crop transformations are rebuilt from the crop values.
        /// </summary>
        private async void SetTransformations()
        {
            var hasWithFieldsOption = Options.Any(a => a.Option.ImplementationType == "WithFields");
            if (CropWithFields && hasWithFieldsOption)
            {
                SetWithFields(CropWithFields);
                SetWithFieldsOption(true);
            }
            else
            {
                // The transformation keys are joined before and after the rebuild so the image is
                // reloaded only when the set actually changed.
                var beforeTransformations = string.Join("+", Transformations.Select(s => s.Key));
                ImageAspect = Aspect.AspectFill;
                if (hasWithFieldsOption)
                {
                    SetWithFieldsOption(false);
                }

                if (Transformations.Any())
                {
                    Transformations.Clear();
                }

                // Only a positive rotation adds a rotate step; zero or a negative value adds none.
                if (CropRotation > 0)
                {
                    Transformations.Add(new RotateTransformation(Math.Abs(CropRotation)));
                }

                // A crop step is added only when scale or offsets differ from the identity of
                // scale 1 and offsets 0. Offsets are divided by crop size and scale and negated;
                // for example, XOffset 50, CropWidth 500 and CropScale 2 give 50 / 500 / 2 * -1 =
                // -0.05.
                if (CropScale != 1 || CropXOffset != 0 || CropYOffset != 0)
                {
                    Transformations.Add(new CropTransformation
                    {
                        XOffset = CropXOffset / CropWidth / CropScale * -1,
                        YOffset = CropYOffset / CropHeight / CropScale * -1,
                        CropWidthRatio = CropWidth,
                        CropHeightRatio = CropHeight,
                        ZoomFactor = CropScale
                    });
                }

                var currentTransformations = string.Join("+", Transformations.Select(s => s.Key));
                if (beforeTransformations != currentTransformations)
                {
                    // After a 100 ms wait Image is re-raised and the FFImageLoading memory cache
                    // is cleared, so the image is reloaded with the new transformations.
                    await Task.Delay(100);
                    RaisePropertyChanged(() => Image);
                    ImageService.Instance.InvalidateMemoryCache();
                }
            }
        }

        public ICommand CropImageCommand
        {
            get
            {
                return new MvxAsyncCommand(async () =>
                {
                    bool hasWithFieldsOption = Options.Any(a => a.Option.ImplementationType == "WithFields");
                    // The current crop state goes to the crop screen, which returns an edited
                    // copy; the with-fields choice is offered only when the product has a
                    // WithFields option.
                    var resultOfCropParam = await _navigationService.Navigate<CropImageViewModel, ViewModelNavigation.CropImageParam, ViewModelNavigation.CropImageParam>(new ViewModelNavigation.CropImageParam
                    {
                        Image = Image,
                        CropHeight = CropHeight,
                        CropWidth = CropWidth,
                        CropScale = CropScale,
                        CropRotation = CropRotation,
                        CropWithFields = CropWithFields,
                        CropXOffset = CropXOffset,
                        CropYOffset = CropYOffset,
                        AllowRotation = true,
                        AllowWithFields = hasWithFieldsOption,
                        MaxScale = MaxScale,
                    });
                    // A null result leaves all crop values unchanged and builds no
                    // transformations.
                    if (resultOfCropParam == null) return;

                    CropHeight = resultOfCropParam.CropHeight;
                    CropWidth = resultOfCropParam.CropWidth;
                    CropScale = resultOfCropParam.CropScale;
                    CropRotation = resultOfCropParam.CropRotation;
                    CropWithFields = resultOfCropParam.CropWithFields;
                    CropXOffset = resultOfCropParam.CropXOffset;
                    CropYOffset = resultOfCropParam.CropYOffset;
                    // All crop values are assigned first because SetTransformations reads them
                    // together.
                    SetTransformations();
                });
            }
        }

        public ICommand GoToProductInfoCommand
        {
            get
            {
                return new MvxAsyncCommand(async args =>
                {
                    // Reads Product and its PrintType without null checks.
                    await _navigationService.Navigate<ProductInfoViewModel, ViewModelNavigation.ProductInfoParam>(new ViewModelNavigation.ProductInfoParam
                    {
                        ProductId = Product.Id,
                        PrintTypeId = Product.PrintType.Id,
                        IsInfo = true
                    });
                });
            }
        }
    }
}
