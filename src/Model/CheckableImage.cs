/*
 * Pairs a file reference with a checked flag for binding, and raises a property-change
 * notification only when a setter gets a value different from the current one. A single static
 * Empty instance, built once with a null file and unchecked, is shared by every caller.
 */
using MvvmCross.Core.ViewModels;

namespace Renrador.Mobile.Core.Model
{
    public class CheckableImage : MvxNotifyPropertyChanged
    {
        private static readonly CheckableImage _empty;

        private IFileInfo fileInfo;
        private bool isChecked;

        static CheckableImage()
        {
            _empty = new CheckableImage();
        }

        public IFileInfo FileInfo
        {
            get { return fileInfo; }
            set
            {
                if (Equals(fileInfo, value))
                    return;

                fileInfo = value;
                RaisePropertyChanged(() => FileInfo);
            }
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                    return;

                isChecked = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }

        /// <summary>
        /// Returns the same shared object on each call, so changing its properties changes it for
        /// all users.
        /// </summary>
        public static CheckableImage Empty
        {
            get { return _empty; }
        }
    }
}
