/*
 * Bindable row of three image slots, where a null slot means empty. Image0–Image2, AnyPhoto and
 * CountPhoto are computed from the array. Only assigning a new array raises their change
 * notifications; editing slots in place notifies nothing.
 */
using System.Linq;
using MvvmCross.Core.ViewModels;

namespace Renrador.Mobile.Core.Model
{
    public class PhotoRow : MvxNotifyPropertyChanged
    {
        private CheckableImage[] _images;

        public PhotoRow()
        {
            Images = new CheckableImage[3];
        }

        public CheckableImage[] Images
        {
            get { return _images; }
            set
            {
                // Array Equals is reference equality, so assigning the same array again is
                // ignored.
                if (Equals(_images, value))
                    return;

                _images = value;

                RaisePropertyChanged(nameof(Image0));
                RaisePropertyChanged(nameof(Image1));
                RaisePropertyChanged(nameof(Image2));
                RaisePropertyChanged(nameof(AnyPhoto));
                RaisePropertyChanged(nameof(CountPhoto));
                RaisePropertyChanged(nameof(Images));
            }
        }

        public CheckableImage Image0 => Images[0];
        public CheckableImage Image1 => Images[1];
        public CheckableImage Image2 => Images[2];

        /// <summary>
        /// Only null counts as empty, so CheckableImage.Empty counts as a photo here.
        /// </summary>
        public bool AnyPhoto => Images.Any(a => !(a is null));

        public int CountPhoto => Images.Count(a => !(a is null));

        public CheckableImage Find(string fileId)
        {
            return Images.FirstOrDefault(f => !(f is null) && !ReferenceEquals(f, CheckableImage.Empty) && f.FileInfo.FileId == fileId);
        }
    }
}
