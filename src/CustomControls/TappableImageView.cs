/*
 * An image view that turns a tap into a call of the bound OnClick command. It passes the bound Tag
 * wrapped in TappableImageViewTapArgs, so one shared command can tell which image was tapped.
 */
using MvvmCross.Core.ViewModels;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.CustomControls
{
    public class TappableImageView : FileInfoImageView
    {
        public static BindableProperty OnClickProperty = BindableProperty.Create(nameof(OnClick), typeof(IMvxCommand<TappableImageViewTapArgs>), typeof(TappableImageView));

        /// <summary>
        /// Any value that the tap handler should receive back; it is sent as it stands when the tap
        /// happens.
        /// </summary>
        public static BindableProperty TagProperty = BindableProperty.Create(nameof(Tag), typeof(object), typeof(TappableImageView));

        public static BindableProperty IsVisibleRecalcProperty = BindableProperty.Create(nameof(IsVisibleRecalc), typeof(bool), typeof(TappableImageView), false);

        public IMvxCommand<TappableImageViewTapArgs> OnClick
        {
            get => (IMvxCommand<TappableImageViewTapArgs>)GetValue(OnClickProperty);
            set
            {
                if (Equals(OnClick, value))
                {
                    return;
                }

                SetValue(OnClickProperty, value);
                OnPropertyChanged();
            }
        }

        public object Tag
        {
            get => GetValue(TagProperty);
            set
            {
                if (Equals(Tag, value))
                {
                    return;
                }

                SetValue(TagProperty, value);
                OnPropertyChanged();
            }
        }

        public bool IsVisibleRecalc
        {
            get => (bool)GetValue(IsVisibleRecalcProperty);
            set => SetValue(IsVisibleRecalcProperty, value);
        }

        public TappableImageView()
        {
            // MvxCommand wraps OnTap so that the recognizer can run it as its command.
            var gesture = new TapGestureRecognizer
            {
                Command = new MvxCommand(OnTap)
            };

            GestureRecognizers.Add(gesture);
        }

        private void OnTap()
        {
            // With no command bound, a tap does nothing.
            if (OnClick != null)
            {
                // Each tap builds new arguments holding the value Tag has at that moment.
                OnClick.Execute(new TappableImageViewTapArgs { Tag = Tag });
            }
        }
    }

    /// <summary>
    /// Carries Tag from the tapped view to the OnClick command.
    /// </summary>
    public class TappableImageViewTapArgs
    {
        public object Tag { get; set; }

    }
}
