using System.ComponentModel;
using Renrador.Mobile.Core.Validation;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.Behaviors
{
    /// <summary>
    /// Colours the entry's text red while the property PropertyName of its BindingContext (a
    /// ValidationBase) has validation errors. It looks each time the object reports that property
    /// changed, after its setter validated it, so a field the user never touched is flagged only
    /// once its setter has run.
    /// </summary>
    public class EntryValidationBehavior : Behavior<Entry>
    {
        private Entry _entry;
        private INotifyPropertyChanged _source;

        public string PropertyName { get; set; }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            _entry = bindable;
            bindable.BindingContextChanged += OnEntryBindingContextChanged;
            Observe(bindable.BindingContext);
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.BindingContextChanged -= OnEntryBindingContextChanged;
            Observe(null);
            _entry = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnEntryBindingContextChanged(object sender, System.EventArgs e)
        {
            Observe(_entry.BindingContext);
        }

        private void Observe(object source)
        {
            if (_source != null)
            {
                _source.PropertyChanged -= OnSourcePropertyChanged;
            }

            _source = source as INotifyPropertyChanged;
            if (_source != null)
            {
                _source.PropertyChanged += OnSourcePropertyChanged;
            }
        }

        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != PropertyName)
            {
                return;
            }

            _entry.TextColor = ((ValidationBase)sender).HasErrorsFor(PropertyName) ? Color.Red : Color.Default;
        }
    }
}
