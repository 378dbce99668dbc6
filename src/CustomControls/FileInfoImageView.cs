using Renrador.Mobile.Core.Model;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.CustomControls
{
    /// <summary>
    /// Shows the thumbnail of a picked photo; the thumbnail is loaded whenever FileInfo changes.
    /// </summary>
    public class FileInfoImageView : Image
    {
        public static BindableProperty FileInfoProperty = BindableProperty.Create(nameof(FileInfo), typeof(IFileInfo), typeof(FileInfoImageView),
            propertyChanged: async (bindable, oldValue, newValue) =>
            {
                var view = (FileInfoImageView)bindable;
                var fileInfo = newValue as IFileInfo;
                if (fileInfo == null)
                {
                    view.Source = null;
                    return;
                }

                var thumbnail = await fileInfo.GetThumbnailAsync(view.WidthRequest, view.HeightRequest);
                // A later FileInfo may have replaced this one while the thumbnail was made.
                if (ReferenceEquals(view.FileInfo, fileInfo))
                {
                    view.Source = ImageSource.FromStream(thumbnail);
                }
            });

        public IFileInfo FileInfo
        {
            get => (IFileInfo)GetValue(FileInfoProperty);
            set => SetValue(FileInfoProperty, value);
        }
    }
}
