/*
 * Parameter object passed when navigating to the image-cropping screen. It carries the image file,
 * the crop box size, rotation, scale and offsets, a scale ceiling, and flags that enable rotation
 * and field-based cropping.
 */
using Renrador.Mobile.Core.Model;

namespace Renrador.Mobile.Core.ViewModels.Navigation
{
    public static partial class ViewModelNavigation
    {
        public class CropImageParam
        {
            public IFileInfo Image { get; set; }

            public bool CropWithFields { get; set; }

            public double CropWidth { get; set; }

            public double CropHeight { get; set; }

            public double CropRotation { get; set; }

            public double CropScale { get; set; }

            public double CropXOffset { get; set; }

            public double CropYOffset { get; set; }

            public double MaxScale { get; set; }

            public bool AllowRotation { get; set; }

            public bool AllowWithFields { get; set; }
        }
    }
}
