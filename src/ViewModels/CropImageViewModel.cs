/*
 * Holds the crop screen's state between a caller that passes in a CropImageParam and the view that
 * binds to the crop values. Prepare copies the parameter's crop settings, maximum scale and image
 * into bindable properties, and keeps the parameter itself for the read-only AllowRotation,
 * AllowWithFields and ShowScaleControl flags. OkCommand writes the edited values back into that
 * parameter and closes with it as the result. BackCommand and the hardware back button close with
 * null instead. Both paths set Image to null before closing.
 */
using Acr.UserDialogs;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.ViewModels.Interfaces;
using Renrador.Mobile.Core.ViewModels.Navigation;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.ViewModels
{
	public class CropImageViewModel : BaseViewModel<ViewModelNavigation.CropImageParam, ViewModelNavigation.CropImageParam>, IBackButtonViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IAppManager _appManager;
        private readonly IUserDialogs _userDialogs;
        private readonly ILocalizeService _localizeService;
        /// <summary>
        /// Set only by Prepare. The Allow flags, ShowScaleControl and OkCommand all dereference it,
        /// so they need Prepare to have run first.
        /// </summary>
        private ViewModelNavigation.CropImageParam _parameter;
        private IFileInfo image;
        private bool cropWithFields;
        private double cropWidth;
        private double cropHeight;
        private double cropRotation;
        private double cropScale;
        private double cropXOffset;
        private double cropYOffset;
        private double maxScale;

        public IFileInfo Image { 
            get => image;
            set
            {
                // This is the static object.Equals, so assigning null when Image is already null
                // raises no change.
                if (Equals(image, value))
                    return;

                image = value;
                RaisePropertyChanged(() => Image);
            }
        }

        public bool AllowRotation =>
            _parameter.AllowRotation;

        public bool AllowWithFields =>
            _parameter.AllowWithFields;

        /// <summary>
        /// Reads MaxScale from the stored parameter, not from the MaxScale property. A value of
        /// exactly 1 hides the control, and so does any idiom other than desktop: for example, a
        /// MaxScale of 2 shows it on a desktop but not on a phone.
        /// </summary>
        public bool ShowScaleControl =>
            _parameter.MaxScale != 1 && Device.Idiom == TargetIdiom.Desktop;

        public bool CropWithFields
        {
            get => cropWithFields;
            set
            {
                if (cropWithFields != value)
                {
                    cropWithFields = value;
                    // OkCommand builds a new MvxCommand on every read, so announcing it makes
                    // bindings fetch a fresh instance. Every crop setter does this except
                    // MaxScale.
                    RaisePropertyChanged(() => OkCommand);
                    RaisePropertyChanged(() => CropWithFields);
                }
            }
        }

        public double CropWidth
        {
            get => cropWidth;
            set
            {
                if (cropWidth != value)
                {
                    cropWidth = value;
                    RaisePropertyChanged(() => OkCommand);
                    RaisePropertyChanged(() => CropWidth);
                }
            }
        }

        public double CropHeight
        {
            get => cropHeight;
            set
            {
                if (cropHeight != value)
                {
                    cropHeight = value;
                    RaisePropertyChanged(() => OkCommand);
                    RaisePropertyChanged(() => CropHeight);
                }
            }
        }

        public double CropRotation
        {
            get => cropRotation;
            set
            {
                if (cropRotation != value)
                {
                    cropRotation = value;
                    RaisePropertyChanged(() => OkCommand);
                    RaisePropertyChanged(() => CropRotation);
                }
            }
        }

        public double CropScale
        {
            get => cropScale;
            set
            {
                if (cropScale != value)
                {
                    cropScale = value;
                    RaisePropertyChanged(() => OkCommand);
                    RaisePropertyChanged(() => CropScale);
                }
            }
        }

        public double CropXOffset
        {
            get => cropXOffset;
            set
            {
                if (cropXOffset != value)
                {
                    cropXOffset = value;
                    RaisePropertyChanged(() => OkCommand);
                    RaisePropertyChanged(() => CropXOffset);
                }
            }
        }

        public double CropYOffset
        {
            get => cropYOffset;
            set
            {
                if (cropYOffset != value)
                {
                    cropYOffset = value;
                    RaisePropertyChanged(() => OkCommand);
                    RaisePropertyChanged(() => CropYOffset);
                }
            }
        }

        /// <summary>
        /// Unlike the crop values, a change here does not announce OkCommand, since OkCommand never
        /// writes MaxScale back.
        /// </summary>
        public double MaxScale
        {
            get => maxScale;
            set
            {
                if (maxScale != value)
                {
                    maxScale = value;
                    RaisePropertyChanged(() => MaxScale);
                }
            }
        }

        public CropImageViewModel(
            IMvxNavigationService navigationService,
            IAppManager appManager,
            IUserDialogs userDialogs,
            ILocalizeService localizeService)
        {
            _navigationService = navigationService;
            _appManager = appManager;
            _userDialogs = userDialogs;
            _localizeService = localizeService;
        }

        /// <summary>
        /// Raises a change for Image by clearing it, then hands model to Close. Neither command
        /// awaits the returned Task.
        /// </summary>
        private Task CloseWithClearing(ViewModelNavigation.CropImageParam model)
        {
            Image = null;
            return Close(model);
        }

        public bool OnBackButtonPressed()
        {
            // Sends the hardware back button through the same null-result close as BackCommand.
            // Returning true reports the press as handled.
            BackCommand.Execute(null);
            return true;
        }

        #region Commands
        public ICommand BackCommand => new MvxCommand(() =>
        {
            CloseWithClearing(null);
        });

        /// <summary>
        /// Copies every edited crop value into the stored parameter, so the result carries the
        /// user's edits. MaxScale and the parameter's Image keep what came in, because
        /// CloseWithClearing clears only this view model's Image property.
        /// </summary>
        public ICommand OkCommand => new MvxCommand(() =>
        {
            _parameter.CropWithFields = CropWithFields;
            _parameter.CropWidth = CropWidth;
            _parameter.CropHeight = CropHeight;
            _parameter.CropRotation = CropRotation;
            _parameter.CropScale = CropScale;
            _parameter.CropXOffset = CropXOffset;
            _parameter.CropYOffset = CropYOffset;

            CloseWithClearing(_parameter);
        });
        #endregion
        public override void Prepare(ViewModelNavigation.CropImageParam parameter)
        {
            // The parameter is stored first because the flag getters read it. Each assignment
            // after it goes through a property setter, which raises a change only when the value
            // differs from the field's current value.
            _parameter = parameter;
            CropWithFields = _parameter.CropWithFields;
            CropWidth = _parameter.CropWidth;
            CropHeight = _parameter.CropHeight;
            CropRotation = _parameter.CropRotation;
            CropScale = _parameter.CropScale;
            CropXOffset = _parameter.CropXOffset;
            CropYOffset = _parameter.CropYOffset;
            MaxScale = _parameter.MaxScale;
            Image = _parameter.Image;
        }

        public ICommand ScaleIsNotAvailableCommand => new MvxCommand(() =>
        {
            // Only shows a localized toast; it changes no crop value.
            _userDialogs.Toast(_localizeService.Translate("CropImageView_ScaleIsNotAvailable"));
        });
    }
}
