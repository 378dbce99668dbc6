/*
 * Bindable pair of a product option and the value the user gave it. IsSelected is derived from
 * both, so each setter also raises its change.
 */
using MvvmCross.Core.ViewModels;
using Renrador.Mobile.Core.Swagger;

namespace Renrador.Mobile.Core.Model
{
    public class SelectedOption : MvxNotifyPropertyChanged
    {
        private ProductOptionViewModel _option;
        private object _value;

        public ProductOptionViewModel Option
        {
            get { return _option; }
            set
            {
                if (Equals(_option, value))
                    return;

                _option = value;

                RaisePropertyChanged(nameof(IsSelected));
                RaisePropertyChanged(nameof(Option));
            }
        }

        public object Value
        {
            get { return _value; }
            set
            {
                if (Equals(_value, value))
                    return;

                _value = value;

                RaisePropertyChanged(nameof(IsSelected));
                RaisePropertyChanged(nameof(Value));
            }
        }

        /// <summary>
        /// Value is read by option type: true, a non-empty string or a non-zero int counts as
        /// selected, and other types never do. Option must be set, and Value must match the type,
        /// or the cast throws.
        /// </summary>
        public bool IsSelected => Option.Type switch
        {
            ProductOptionViewModelType.Boolean => Value != null && (bool) Value,
            ProductOptionViewModelType.String => Value != null && !string.IsNullOrEmpty((string) Value),
            ProductOptionViewModelType.Integer => Value != null && (int) Value != 0,
            _ => false,
        };
    }
}
