/*
 * Holds the delivery form's fields. Every setter goes through Set, which checks a changed value
 * against its data-annotation attributes before PropertyChanged is raised, then announces
 * IsSubmitEnabled again. Error messages are translation keys, not text. Validation runs only when
 * a value changes, so IsSubmitEnabled reflects every required field only after
 * TryInitNulledFieldsAsync has assigned the untouched ones.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Swagger;
using Renrador.Mobile.Core.Validation;

namespace Renrador.Mobile.Core.Model
{
    /// <summary>
    /// Contact and delivery address the customer enters; Next is allowed only while no validation
    /// errors remain.
    /// </summary>
    public class DeliveryAddressModel : ValidationBase
    {
        private string _email;
        private string _phone;
        private string _firstName;
        private string _lastName;
        private string _middleName;
        private string _city;
        private string _zipCode;
        private string _addressLine1;
        private string _addressLine2;
        private string _additionalDetails;
        private UpdateUserViewModelPreferedCommunicationChannel? _preferedCommunicationChannel;

        /// <summary>
        /// Required rejects an empty string as well as null, so the "" set by
        /// TryInitNulledFieldsAsync fails here. EmailAddress lets null pass, so only Required
        /// reports a missing address.
        /// </summary>
        [Required(ErrorMessage = "DeliveryAddress_EmailIsEmpty")]
        [EmailAddress(ErrorMessage = "DeliveryAddress_EmailIncorrectFormat")]
        public string Email { get => _email; set => Set(ref _email, value); }

        /// <summary>
        /// ValidatePhone lets empty input pass, so an empty phone gets only the Required message
        /// instead of two.
        /// </summary>
        [Required(ErrorMessage = "DeliveryAddress_PhoneIsEmpty")]
        [CustomValidation(typeof(DeliveryAddressModel), nameof(ValidatePhone))]
        public string Phone { get => _phone; set => Set(ref _phone, value); }

        [Required(ErrorMessage = "DeliveryAddress_FirstNameIsEmpty")]
        public string FirstName { get => _firstName; set => Set(ref _firstName, value); }

        [Required(ErrorMessage = "DeliveryAddress_LastNameIsEmpty")]
        public string LastName { get => _lastName; set => Set(ref _lastName, value); }

        /// <summary>
        /// MiddleName, AddressLine2 and AdditionalDetails have no attributes, so any value, null
        /// included, is valid.
        /// </summary>
        public string MiddleName { get => _middleName; set => Set(ref _middleName, value); }

        [Required(ErrorMessage = "DeliveryAddress_CityIsEmpty")]
        public string City { get => _city; set => Set(ref _city, value); }

        [Required(ErrorMessage = "DeliveryAddress_ZipCodeIsEmpty")]
        public string ZipCode { get => _zipCode; set => Set(ref _zipCode, value); }

        /// <summary>
        /// MinLength counts characters: "12" fails and "12a" passes. Null passes MinLength and is
        /// left to Required.
        /// </summary>
        [Required(ErrorMessage = "DeliveryAddress_AddressLine1IsEmpty")]
        [MinLength(3, ErrorMessage = "DeliveryAddress_AddressLine1Min3NumberRequired")]
        public string AddressLine1 { get => _addressLine1; set => Set(ref _addressLine1, value); }

        public string AddressLine2 { get => _addressLine2; set => Set(ref _addressLine2, value); }

        public string AdditionalDetails { get => _additionalDetails; set => Set(ref _additionalDetails, value); }

        /// <summary>
        /// The enum is nullable, so "not chosen yet" is null, which Required can flag.
        /// </summary>
        [Required(ErrorMessage = "DeliveryAddress_PreferedCommunicationChannelIsEmpty")]
        public UpdateUserViewModelPreferedCommunicationChannel? PreferedCommunicationChannel
        {
            get => _preferedCommunicationChannel;
            set => Set(ref _preferedCommunicationChannel, value);
        }

        /// <summary>
        /// The customer's own details with the channel and phone to reach them, as the order's
        /// additional details.
        /// </summary>
        public string ComplexAdditionalDetails => $"{PreferedCommunicationChannel}: {Phone}. {AdditionalDetails}".Trim();

        /// <summary>
        /// This has no setter; Set raises its change after every field change.
        /// </summary>
        public bool IsSubmitEnabled => !HasErrors;

        /// <summary>
        /// Turning nulls into empty strings runs the setters, so required fields the customer never
        /// touched get their errors too.
        /// </summary>
        public Task TryInitNulledFieldsAsync()
        {
            Email = Email ?? string.Empty;
            Phone = Phone ?? string.Empty;
            FirstName = FirstName ?? string.Empty;
            LastName = LastName ?? string.Empty;
            City = City ?? string.Empty;
            ZipCode = ZipCode ?? string.Empty;
            AddressLine1 = AddressLine1 ?? string.Empty;
            // The channel is validated directly, because assigning it its own value would stop at
            // Set's equality check. For the same reason, a string field that already has a value
            // is left as it is, along with its earlier result.
            ValidateProperty(PreferedCommunicationChannel, nameof(PreferedCommunicationChannel));
            return Task.CompletedTask;
        }

        /// <summary>
        /// A phone number needs at least six digits.
        /// </summary>
        public static ValidationResult ValidatePhone(string phone)
        {
            // Null or empty passes here. Otherwise the normalized number must be at least six
            // characters long, so a normalized form of five characters fails with the key below.
            return string.IsNullOrEmpty(phone) || PhoneNumberHelper.GetNormalizedNumber(phone).Length >= 6
                ? ValidationResult.Success
                : new ValidationResult("DeliveryAddress_PhoneMin6NumberRequired");
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Setting an equal value neither validates again nor raises PropertyChanged.
            if (Equals(field, value)) return;

            field = value;
            // Validation runs before PropertyChanged, so a listener such as
            // EntryValidationBehavior that calls HasErrorsFor on that event sees the new result.
            ValidateProperty(value, propertyName);
            RaisePropertyChanged(propertyName);
            RaisePropertyChanged(nameof(IsSubmitEnabled));
        }
    }
}
