/*
 * Builds a fixed three-column grid in code, with one slot per column. Each slot binds to
 * PhotoRow.Image0 to Image2 through paths on the cell itself (source: this), not through its
 * BindingContext, so PhotoRow, OnSelectClick and OnUnselectClick must be set on the cell. A photo
 * tap goes to OnSelectClick through the image's OnClick, carrying the photo's FileId as Tag. A tap
 * on the check label sends the same Tag to OnUnselectClick. Nothing is stored in fields; every
 * slot reads the cell's bindable properties.
 */
using MvvmCross.Core.ViewModels;
using Renrador.Mobile.Core.Model;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.CustomControls
{
    /// <summary>
    /// One row of the photo grid: three photo slots, each tapped to select it, with a check mark
    /// on the selected ones that is tapped to unselect. The photo's file id is the tap's Tag.
    /// </summary>
    public class ThreePhotosRowViewCell : ViewCell
    {
        /// <summary>
        /// Width and height of one photo slot.
        /// </summary>
        public const double SizeRequest = 110;

        /// <summary>
        /// PhotoRow has no change callback; the slot bindings update by themselves when it is
        /// replaced, because their paths begin at this property.
        /// </summary>
        public static BindableProperty PhotoRowProperty = BindableProperty.Create(nameof(PhotoRow), typeof(PhotoRow), typeof(ThreePhotosRowViewCell));

        public static BindableProperty OnSelectClickProperty = BindableProperty.Create(nameof(OnSelectClick), typeof(IMvxCommand<TappableImageViewTapArgs>), typeof(ThreePhotosRowViewCell));

        public static BindableProperty OnUnselectClickProperty = BindableProperty.Create(nameof(OnUnselectClick), typeof(IMvxCommand<TappableImageViewTapArgs>), typeof(ThreePhotosRowViewCell));

        public PhotoRow PhotoRow
        {
            get => (PhotoRow)GetValue(PhotoRowProperty);
            set => SetValue(PhotoRowProperty, value);
        }

        public IMvxCommand<TappableImageViewTapArgs> OnSelectClick
        {
            get => (IMvxCommand<TappableImageViewTapArgs>)GetValue(OnSelectClickProperty);
            set => SetValue(OnSelectClickProperty, value);
        }

        public IMvxCommand<TappableImageViewTapArgs> OnUnselectClick
        {
            get => (IMvxCommand<TappableImageViewTapArgs>)GetValue(OnUnselectClickProperty);
            set => SetValue(OnUnselectClickProperty, value);
        }

        public ThreePhotosRowViewCell()
        {
            var grid = new Grid { ColumnSpacing = 2, HeightRequest = SizeRequest };
            // i runs 0 to 2, giving the paths "PhotoRow.Image0" to "PhotoRow.Image2", each placed
            // in column i of row 0 with an equal star width.
            for (var i = 0; i < 3; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.Children.Add(CreateSlot($"PhotoRow.Image{i}"), i, 0);
            }

            View = grid;
        }

        private View CreateSlot(string imagePath)
        {
            var photo = new TappableImageView { Aspect = Aspect.AspectFill, WidthRequest = SizeRequest, HeightRequest = SizeRequest };
            // If PhotoRow, ImageN or FileInfo is null along the path, the binding gives the
            // property's default instead of throwing.
            photo.SetBinding(FileInfoImageView.FileInfoProperty, new Binding(imagePath + ".FileInfo", source: this));
            photo.SetBinding(TappableImageView.TagProperty, new Binding(imagePath + ".FileInfo.FileId", source: this));
            photo.SetBinding(TappableImageView.OnClickProperty, new Binding(nameof(OnSelectClick), source: this));

            var check = new Label { Text = "\u2714", FontSize = 24, TextColor = Color.White, BackgroundColor = Color.FromHex("#80000000"), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start };
            check.SetBinding(VisualElement.IsVisibleProperty, new Binding(imagePath + ".IsChecked", source: this));
            var tap = new TapGestureRecognizer();
            // photo.Tag is read when the tap happens, so the file id sent is whatever is bound
            // then, not what it was when the slot was built.
            tap.Tapped += (sender, args) => OnUnselectClick?.Execute(new TappableImageViewTapArgs { Tag = photo.Tag });
            check.GestureRecognizers.Add(tap);

            // The check is added after the photo, so it is drawn on top at the top-right corner
            // and receives taps there.
            return new Grid { Children = { photo, check } };
        }
    }
}
