using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.ViewModels
{
    public partial class OrderAddItemViewModel
    {
        /// <summary>
        /// Millimetres in an inch, to turn the print size into DPI.
        /// </summary>
        private const double MmPerInch = 25.4;

        /// <summary>
        /// Below this DPI OkCommand asks before printing, so zooming in stops there.
        /// </summary>
        private const double LowDpi = 160;

        /// <summary>
        /// Sizes the preview and the crop frame from the photo's pixel size and the product's print
        /// size in mm, turned to the photo's orientation, and works out the DPI at the current
        /// zoom. In edit mode the saved crop of this photo is restored first.
        /// </summary>
        private async Task SetImageSizeAsync()
        {
            ImageIsLoading = true;

            var imageSize = await Image.GetImageSizeAsync();
            double printWidth = _parameter.Product.SizeType.PrintWidth;
            double printHeight = _parameter.Product.SizeType.PrintHeight;

            // A landscape photo on a portrait print (or the other way round) turns the print.
            if ((imageSize.Width > imageSize.Height && printWidth < printHeight) || (imageSize.Width < imageSize.Height && printWidth > printHeight))
            {
                var tmp = printWidth;
                printWidth = printHeight;
                printHeight = tmp;
            }

            ImageWidth = _appManager.WindowWidth;
            ImageHeight = ImageWidth * printHeight / printWidth;
            CropWidth = ImageWidth;
            CropHeight = ImageHeight;
            CropScale = 1;

            var savedFile = IsEditMode ? _parameter.CurrentOrderItem.Files.First(f => f.FileInfo.FileId == Image.FileId) : null;
            if (savedFile != null)
            {
                CropWithFields = savedFile.CropWithFields;
                CropRotation = savedFile.CropRotation;
                CropScale = savedFile.CropScale;
                CropXOffset = savedFile.CropXOffset;
                CropYOffset = savedFile.CropYOffset;
            }

            // With fields the whole photo fits inside the print, so its longer side sets the DPI;
            // otherwise the print's aspect is cut out of the photo and the zoom narrows it further.
            var widthDpi = imageSize.Width / (printWidth / MmPerInch);
            var heightDpi = imageSize.Height / (printHeight / MmPerInch);
            var fullDpi = CropWithFields ? Math.Max(widthDpi, heightDpi) : Math.Min(widthDpi, heightDpi);
            MaxScale = Math.Max(1, fullDpi / LowDpi);
            Dpi = fullDpi / CropScale;

            if (savedFile != null)
            {
                SetTransformations();
            }
            else
            {
                ImageAspect = CropWithFields ? Aspect.AspectFit : Aspect.AspectFill;
            }

            ImageIsLoading = false;
        }
    }
}
