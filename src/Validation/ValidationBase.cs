using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using MvvmCross.Core.ViewModels;

namespace Renrador.Mobile.Core.Validation
{
    /// <summary>
    /// Validates properties against their DataAnnotations attributes and keeps the error messages
    /// (localisation keys) per property.
    /// </summary>
    public abstract class ValidationBase : MvxNotifyPropertyChanged
    {
        private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        public bool HasErrors => _errors.Any();

        /// <summary>
        /// Error messages of all properties, in the order the properties were validated.
        /// </summary>
        public IEnumerable<string> ErrorsList => _errors.Values.SelectMany(e => e);

        /// <summary>
        /// Whether the property broke its validation when it was last validated.
        /// </summary>
        public bool HasErrorsFor(string propertyName) => _errors.ContainsKey(propertyName);

        protected virtual void ValidateProperty(object value, [CallerMemberName] string propertyName = null)
        {
            var results = new List<ValidationResult>();
            var context = new ValidationContext(this) { MemberName = propertyName };

            _errors.Remove(propertyName);
            if (!Validator.TryValidateProperty(value, context, results))
            {
                _errors[propertyName] = results.Select(r => r.ErrorMessage).ToList();
            }

            RaisePropertyChanged(() => HasErrors);
            RaisePropertyChanged(() => ErrorsList);
        }
    }
}
