/*
 * Lets the user frame a photo inside a crop rectangle by pinching to zoom, dragging to move and
 * double-tapping to reset. Each time a size is allocated, it reads the photo's pixel size from
 * FileInfo, fits the crop frame to the control while keeping the crop aspect ratio, and sizes the
 * shown image. It then publishes the frame as BottomWhiteBoxRect. While a gesture is running, the
 * handlers move and scale Content directly; when it ends, they commit CropXOffset, CropYOffset and
 * CropScale, and keep the offsets within ±StartXPoint and ±StartYPoint. CropWithFields switches to
 * fields mode, which shrinks the photo until all of it fits inside the frame; a drag or a double
 * tap leaves that mode. The CropScale and CropRotation callbacks write straight to Content, so
 * Content has to be set before either of them changes.
 */
using System;
using System.Windows.Input;
using Renrador.Mobile.Core.Model;
using Serilog;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.CustomControls
{
    public partial class ImageCropContainer : ContentView
    {
        /// <summary>
        /// The committed translation of Content, bound two-way so that a bound model can read where
        /// the user left the photo; CropYOffsetProperty below is its vertical partner.
        /// </summary>
        public static BindableProperty CropXOffsetProperty = BindableProperty.Create(nameof(CropXOffset), typeof(double), typeof(ImageCropContainer), 0D, BindingMode.TwoWay);

        public static BindableProperty CropYOffsetProperty = BindableProperty.Create(nameof(CropYOffset), typeof(double), typeof(ImageCropContainer), 0D, BindingMode.TwoWay);

        /// <summary>
        /// MinScale and MaxScale clamp the pinch zoom. MinScale is also the scale that a reset
        /// returns to.
        /// </summary>
        public static BindableProperty MinScaleProperty = BindableProperty.Create(nameof(MinScale), typeof(double), typeof(ImageCropContainer), 1D, BindingMode.TwoWay);

        public static BindableProperty MaxScaleProperty = BindableProperty.Create(nameof(MaxScale), typeof(double), typeof(ImageCropContainer), 4D, BindingMode.TwoWay);

        /// <summary>
        /// CropWidth and CropHeight bring in the crop aspect ratio, for example 10 by 15.
        /// OnSizeAllocated then overwrites them with the frame's size on screen, so after layout
        /// they hold display units and no longer the requested format.
        /// </summary>
        public static BindableProperty CropWidthProperty = BindableProperty.Create(nameof(CropWidth), typeof(double), typeof(ImageCropContainer), 0D, BindingMode.TwoWay);

        public static BindableProperty CropHeightProperty = BindableProperty.Create(nameof(CropHeight), typeof(double), typeof(ImageCropContainer), 0D, BindingMode.TwoWay);

        /// <summary>
        /// Its change callback copies the value to Content.Rotation, whether the change comes from
        /// a binding or from code.
        /// </summary>
        public static BindableProperty CropRotationProperty =
            BindableProperty.Create(nameof(CropRotation), typeof(double), typeof(ImageCropContainer), 0D, BindingMode.TwoWay, propertyChanged: CropRotationChanged);

        /// <summary>
        /// Its change callback copies the value to Content.Scale at once, with no animation.
        /// </summary>
        public static BindableProperty CropScaleProperty =
            BindableProperty.Create(nameof(CropScale), typeof(double), typeof(ImageCropContainer), 1D, BindingMode.TwoWay, propertyChanged: CropScaleChanged);

        /// <summary>
        /// Set only by OnSizeAllocated, with position 0.5, 0.5 and the frame's final width and
        /// height.
        /// </summary>
        public static BindableProperty BottomWhiteBoxRectProperty = BindableProperty.Create(nameof(BottomWhiteBoxRect), typeof(Rectangle), typeof(ImageCropContainer), new Rectangle(), BindingMode.OneWay);

        public static BindableProperty FileInfoProperty = BindableProperty.Create(nameof(FileInfo), typeof(IFileInfo), typeof(ImageCropContainer), null, BindingMode.OneWay);

        /// <summary>
        /// The size the photo is shown at when the scale is 1, derived in OnSizeAllocated.
        /// WithFieldsScaleValues divides by ImageWidth and ImageHeight.
        /// </summary>
        public static BindableProperty ImageWidthProperty = BindableProperty.Create(nameof(ImageWidth), typeof(double), typeof(ImageCropContainer), 0D, BindingMode.OneWay);

        public static BindableProperty ImageHeightProperty = BindableProperty.Create(nameof(ImageHeight), typeof(double), typeof(ImageCropContainer), 0D, BindingMode.OneWay);

        public static BindableProperty CropWithFieldsProperty =
            BindableProperty.Create(nameof(CropWithFields), typeof(bool), typeof(ImageCropContainer), false, BindingMode.TwoWay, propertyChanged: CropWithFieldsChanged);

        public static BindableProperty NotificationCommandProperty = BindableProperty.Create(nameof(NotificationCommand), typeof(ICommand), typeof(ImageCropContainer), null, BindingMode.OneWay);

        /// <summary>
        /// The value of CropScale when the current pinch began. Each pinch update is multiplied by
        /// it.
        /// </summary>
        private double startScale = 0;
        /// <summary>
        /// The running scale of a pinch, which becomes CropScale when the pinch completes.
        /// </summary>
        private double currentScale;
        /// <summary>
        /// The pan totals at Started. Later totals are measured from them.
        /// </summary>
        private double startX = 0;
        private double startY = 0;

        public double CropXOffset
        {
            get => (double)GetValue(CropXOffsetProperty);
            set
            {
                // Leaving early on an equal value keeps a two-way binding from raising
                // notifications for values that have not changed.
                if (CropXOffset == value)
                {
                    return;
                }

                SetValue(CropXOffsetProperty, value);
                OnPropertyChanged();
            }
        }

        public double CropYOffset
        {
            get => (double)GetValue(CropYOffsetProperty);
            set
            {
                if (CropYOffset == value)
                {
                    return;
                }

                SetValue(CropYOffsetProperty, value);
                OnPropertyChanged();
            }
        }

        public double MinScale
        {
            get => (double)GetValue(MinScaleProperty);
            set
            {
                if (MinScale == value)
                {
                    return;
                }

                SetValue(MinScaleProperty, value);
                OnPropertyChanged();
            }
        }

        public double MaxScale
        {
            get => (double)GetValue(MaxScaleProperty);
            set
            {
                if (MaxScale == value)
                {
                    return;
                }

                SetValue(MaxScaleProperty, value);
                OnPropertyChanged();
            }
        }

        public double CropWidth
        {
            get => (double)GetValue(CropWidthProperty);
            set
            {
                if (CropWidth == value)
                {
                    return;
                }

                SetValue(CropWidthProperty, value);
                // StartXPoint depends on CropWidth, so anything bound to it is told that it
                // changed as well.
                OnPropertyChanged(nameof(StartXPoint));
                OnPropertyChanged();
            }
        }

        public double CropHeight
        {
            get => (double)GetValue(CropHeightProperty);
            set
            {
                if (CropHeight == value)
                {
                    return;
                }

                SetValue(CropHeightProperty, value);
                // StartYPoint depends on CropHeight, so anything bound to it is told that it
                // changed as well.
                OnPropertyChanged(nameof(StartYPoint));
                OnPropertyChanged();
            }
        }

        public double CropRotation
        {
            get => (double)GetValue(CropRotationProperty);
            set
            {
                if (CropRotation == value)
                {
                    return;
                }

                SetValue(CropRotationProperty, value);
                OnPropertyChanged();
            }
        }

        private static void CropRotationChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ImageCropContainer)bindable).Content.Rotation = (double)newValue;
        }

        public double CropScale
        {
            get => (double)GetValue(CropScaleProperty);
            set
            {
                if (CropScale == value)
                {
                    return;
                }

                SetValue(CropScaleProperty, value);
                // Both pan limits grow with the scale, so both are raised.
                OnPropertyChanged(nameof(StartXPoint));
                OnPropertyChanged(nameof(StartYPoint));
                OnPropertyChanged();
            }
        }

        private static void CropScaleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ImageCropContainer)bindable).Content.Scale = (double)newValue;
        }

        public Rectangle BottomWhiteBoxRect
        {
            get => (Rectangle)GetValue(BottomWhiteBoxRectProperty);
            set
            {
                if (BottomWhiteBoxRect == value)
                {
                    return;
                }

                SetValue(BottomWhiteBoxRectProperty, value);
                OnPropertyChanged();
            }
        }

        public IFileInfo FileInfo
        {
            get => (IFileInfo)GetValue(FileInfoProperty);
            set
            {
                if (Equals(FileInfo, value))
                {
                    return;
                }

                SetValue(FileInfoProperty, value);
                OnPropertyChanged();
            }
        }

        public double ImageWidth
        {
            get => (double)GetValue(ImageWidthProperty);
            set
            {
                if (ImageWidth == value)
                {
                    return;
                }

                SetValue(ImageWidthProperty, value);
                OnPropertyChanged();
            }
        }

        public double ImageHeight
        {
            get => (double)GetValue(ImageHeightProperty);
            set
            {
                if (ImageHeight == value)
                {
                    return;
                }

                SetValue(ImageHeightProperty, value);
                OnPropertyChanged();
            }
        }

        public bool CropWithFields
        {
            get => (bool)GetValue(CropWithFieldsProperty);
            set
            {
                if (CropWithFields == value)
                {
                    return;
                }

                SetValue(CropWithFieldsProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Turning the mode on fits the whole photo into the frame; turning it off goes back to
        /// MinScale and the centre. The callback runs only on a real change.
        /// </summary>
        private static void CropWithFieldsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var @this = ((ImageCropContainer)bindable);

            if ((bool)newValue)
            {
                @this.WithFieldsScaleValues();
            }
            else
            {
                @this.RestoreScaleValues();
            }
        }


        public ICommand NotificationCommand
        {
            get => (ICommand)GetValue(NotificationCommandProperty);
            set
            {
                if (Equals(NotificationCommand, value))
                {
                    return;
                }

                SetValue(NotificationCommandProperty, value);
                OnPropertyChanged();
            }
        }

        public ImageCropContainer()
        {
            var pinch = new PinchGestureRecognizer();
            pinch.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinch);

            var pan = new PanGestureRecognizer();
            pan.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(pan);

            // Needing two taps leaves single taps free of the reset.
            var tap = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 2
            };
            tap.Tapped += OnTapped;
            GestureRecognizers.Add(tap);

            TranslationX = TranslationY = 0;
        }

        protected override async void OnSizeAllocated(double controlWidth, double controlHeight)
        {
            base.OnSizeAllocated(controlWidth, controlHeight);

            // Layout passes with a negative size, and a missing file, leave the frame as it is.
            if (controlWidth < 0 || controlHeight < 0 || FileInfo == null)
            {
                return;
            }

            // BatchBegin collects the property changes below until BatchCommit, so every path out
            // after this line has to call BatchCommit.
            BatchBegin();
            // The frame may use the control's size less 30 units across and 60 down.
            var screenWidth = controlWidth - 30;
            var screenHeight = controlHeight - 60;
            // The requested ratio is read before CropWidth and CropHeight are overwritten below.
            var cropWidth = CropWidth;
            var cropHeight = CropHeight;

            ImageSize imageSize;
            try
            {
                imageSize = await FileInfo.GetImageSizeAsync();
            }
            catch (Exception)
            {
                // A photo whose size can't be read leaves the frame as it was.
                BatchCommit();
                return;
            }

            // Swaps the crop sides so that the frame's orientation matches the photo's. For
            // example, a 10 by 15 crop on a 4000 by 3000 photo becomes 15 by 10; a square photo
            // keeps the crop as given.
            if ((imageSize.Width > imageSize.Height && cropWidth < cropHeight) ||
                (imageSize.Width < imageSize.Height && cropWidth > cropHeight))
            {
                var temp = cropWidth;
                cropWidth = cropHeight;
                cropHeight = temp;
            }

            var cropRatio = cropWidth / cropHeight;
            var screenRatio = screenWidth / screenHeight;

            // The frame starts as the whole screen area and is then narrowed on one side to the
            // crop ratio. With a control of 390 by 760, the screen area is 360 by 700 (ratio
            // 0.514). A 15 by 10 crop has ratio 1.5, so CropHeight becomes 10 * 360 / 15 = 240,
            // and the frame is 360 by 240.
            CropWidth = screenWidth;
            CropHeight = screenHeight;

            if (screenRatio > cropRatio)
            {
                CropWidth = cropWidth * screenHeight / cropHeight;
            }
            else if (screenRatio < cropRatio)
            {
                CropHeight = cropHeight * screenWidth / cropWidth;
            }

            // The photo fills the frame along its longer side. A 4000 by 3000 photo (ratio 1.333)
            // in a 360 by 240 frame is shown at 360 by 270.
            var imageRatio = (double)imageSize.Width / imageSize.Height;
            if (imageSize.Width > imageSize.Height)
            {
                ImageWidth = CropWidth;
                ImageHeight = CropWidth / imageRatio;
            }
            else
            {
                ImageWidth = CropHeight * imageRatio;
                ImageHeight = CropHeight;
            }

            // The shown image is then kept within the control, each time keeping its own ratio.
            if (ImageWidth > controlWidth)
            {
                ImageWidth = controlWidth;
                ImageHeight = controlWidth / imageRatio;
            }

            if (ImageHeight > controlHeight)
            {
                ImageWidth = controlHeight * imageRatio;
                ImageHeight = controlHeight;
            }

            // The frame shrinks, at the crop ratio, wherever the photo is smaller than it. Take a
            // 3000 by 3000 photo with a 10 by 15 crop: the frame comes out at 360 by 540, and the
            // image at 540 by 540, which is clamped to 390 by 390. Because 390 is less than 540,
            // the frame becomes 260 by 390.
            if (ImageWidth < CropWidth)
            {
                CropWidth = ImageWidth;
                CropHeight = CropWidth / cropRatio;
            }

            if (ImageHeight < CropHeight)
            {
                CropHeight = ImageHeight;
                CropWidth = CropHeight * cropRatio;
            }

            BottomWhiteBoxRect = new Rectangle(0.5, 0.5, CropWidth, CropHeight);

            // Moves Content to the stored offsets with an animation, so that a new layout keeps
            // the user's position.
            TranslateToCropOffset();

            // The fit in fields mode depends on the new sizes, so it is worked out again.
            if (CropWithFields)
            {
                WithFieldsScaleValues();
            }

            BatchCommit();
        }

        /// <summary>
        /// Animates Content over 250 ms to the committed offsets.
        /// </summary>
        private void TranslateToCropOffset()
        {
            Content.TranslateTo(CropXOffset, CropYOffset, 250, Easing.CubicInOut);
        }

        /// <summary>
        /// Sets the scale to MinScale and the offsets to 0.5, both through the animations and
        /// directly. Setting the bound properties as well lets the bindings see the reset.
        /// </summary>
        public void RestoreScaleValues()
        {
            Content.ScaleTo(MinScale, 250, Easing.CubicInOut);
            CropScale = MinScale;

            Content.TranslateTo(0.5, 0.5, 250, Easing.CubicInOut);
            currentScale = MinScale;
            Content.TranslationX = 0.5;
            Content.TranslationY = 0.5;
            CropXOffset = Content.TranslationX;
            CropYOffset = Content.TranslationY;
        }

        /// <summary>
        /// The largest offset in either direction before an edge of the frame passes the edge of
        /// the scaled photo. For example, a Content width of 390 at scale 2 with a 360-wide frame
        /// gives 390 - 180 = 210, so CropXOffset is held within -210 to 210.
        /// </summary>
        public double StartXPoint =>
           (Content.Width / 2 * CropScale) - (CropWidth / 2);

        public double StartYPoint =>
            (Content.Height / 2 * CropScale) - (CropHeight / 2);

        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // Any drag leaves fields mode first, which resets the scale and the offsets through
            // the callback.
            CropWithFields = false;
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    startX = e.TotalX;
                    startY = e.TotalY;
                    break;

                case GestureStatus.Running:
                    // While dragging, the photo follows the committed offset plus the distance
                    // dragged since Started. The committed offsets change only on Completed.
                    Content.TranslationX = CropXOffset + e.TotalX - startX;
                    Content.TranslationY = CropYOffset + e.TotalY - startY;
                    break;

                case GestureStatus.Completed:
                    // Commits the position and then clamps it. With StartXPoint at 210, a drop at
                    // 250 is pulled back to 210, and a drop at -300 goes to -210.
                    CropXOffset = Content.TranslationX;
                    CropYOffset = Content.TranslationY;

                    if (CropXOffset < StartXPoint * -1)
                    {
                        CropXOffset = StartXPoint * -1;
                    }

                    if (CropXOffset > StartXPoint)
                    {
                        CropXOffset = StartXPoint;
                    }

                    if (CropYOffset < StartYPoint * -1)
                    {
                        CropYOffset = StartYPoint * -1;
                    }

                    if (CropYOffset > StartYPoint)
                    {
                        CropYOffset = StartYPoint;
                    }

                    // Animates Content to the clamped position.
                    Content.TranslateTo(CropXOffset, CropYOffset, 250, Easing.CubicInOut);
                    break;
            }
        }

        /// <summary>
        /// Pinch zooms the photo between MinScale and MaxScale. In fields mode the whole photo has
        /// to stay inside the frame, so zoom is refused and NotificationCommand tells the user.
        /// </summary>
        private void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (CropWithFields)
            {
                if (e.Status == GestureStatus.Started)
                {
                    NotificationCommand?.Execute(null);
                }

                return;
            }

            switch (e.Status)
            {
                case GestureStatus.Started:
                    startScale = CropScale;
                    currentScale = CropScale;
                    break;

                // Scale is the change since the last update, so it is added up relative to the
                // scale the gesture started with.
                case GestureStatus.Running:
                    currentScale += (e.Scale - 1) * startScale;
                    // With the gesture started at scale 2, an update of 1.05 adds 0.1. The total
                    // is then held within MinScale and MaxScale, which are 1 to 4 by default.
                    currentScale = Math.Max(MinScale, Math.Min(currentScale, MaxScale));
                    Content.Scale = currentScale;
                    break;

                // Commits the scale, then keeps the offsets within the bounds of the new scale, so
                // zooming out never leaves the frame edge off the photo.
                case GestureStatus.Completed:
                    CropScale = currentScale;
                    CropXOffset = Math.Min(Math.Max(CropXOffset, StartXPoint * -1), StartXPoint);
                    CropYOffset = Math.Min(Math.Max(CropYOffset, StartYPoint * -1), StartYPoint);
                    TranslateToCropOffset();
                    break;
            }
        }

        /// <summary>
        /// A double tap undoes the zoom and the move: it leaves fields mode, whose change callback
        /// restores the scale, or restores it directly.
        /// </summary>
        private void OnTapped(object sender, EventArgs e)
        {
            if (CropWithFields)
            {
                CropWithFields = false;
            }
            else
            {
                RestoreScaleValues();
            }
        }

        /// <summary>
        /// Fields mode: the photo is shrunk until all of it fits inside the frame, and centred, so
        /// the rest of the frame prints as white borders.
        /// </summary>
        private void WithFieldsScaleValues()
        {
            // The image size is still 0 before the first size allocation. Returning here avoids
            // dividing by zero.
            if (ImageWidth <= 0 || ImageHeight <= 0)
            {
                return;
            }

            // The smaller of the two ratios makes the whole photo fit. A 360 by 270 image in a 360
            // by 240 frame gives min(1, 0.889) = 0.889, so the image shows at 320 by 240.
            var scale = Math.Min(CropWidth / ImageWidth, CropHeight / ImageHeight);
            Content.ScaleTo(scale, 250, Easing.CubicInOut);
            CropScale = scale;

            // Centres the fitted photo and records the centre as the committed offsets.
            Content.TranslateTo(0.5, 0.5, 250, Easing.CubicInOut);
            currentScale = scale;
            Content.TranslationX = 0.5;
            Content.TranslationY = 0.5;
            CropXOffset = Content.TranslationX;
            CropYOffset = Content.TranslationY;
        }
    }
}
