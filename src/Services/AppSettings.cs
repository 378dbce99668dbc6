/*
 * Keeps the app's user profile, last delivery address, flags, deep links, cached categories,
 * payment state and server addresses in Xamarin.Essentials Preferences. Each property reads or
 * writes device storage directly on every access instead of holding a field. Simple values map to
 * typed Preferences calls with a fallback default. Lists and the payment state are turned into
 * JSON text by the injected MvvmCross converter, and deep links and payment state go to their own
 * named preference stores. Construction makes sure a user id exists, so UserId is set before later
 * code reads it, including the upload code that sends it with each file.
 */
using Newtonsoft.Json;
using Plugin.Permissions.Abstractions;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.PaymentModules;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Essentials;

namespace Renrador.Mobile.Core.Services
{
    /// <summary>
    /// Implements IAppSettings without caching anything, so two instances read and write the same
    /// stored values.
    /// </summary>
    public class AppSettings : IAppSettings
    {
        /// <summary>
        /// Shared by the setter and getter of LatestDeepLinksUpdate. The two must stay identical,
        /// or ParseExact fails and the getter falls back to MinValue.
        /// </summary>
        private const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss";
        /// <summary>
        /// The string values, not the constant names, are what Preferences persists. Some values
        /// differ from their constant names and must stay as they are, or data saved under the old
        /// key can no longer be read.
        /// </summary>
        private const string UserIdKey = "UserIdKey";
        private const string SelectedCountryCodeKey = "SelectedCountryCodeKey";
        private const string EmailKey = "EmailKey";
        private const string PhoneKey = "PhoneKey";
        private const string FirstNameKey = "FirstNameKey";
        private const string LastNameKey = "LastNameKey";
        private const string MiddleNameKey = "MiddleNameKey";
        private const string PreferedCommunicationChannelKey = "PreferedCommunicationChannelKey";
        private const string LastDeliveryCityKey = "LastDeliveryCityKey";
        private const string LastDeliveryZipCodeKey = "LastDeliveryZipCodeKey";
        private const string LastDeliveryAddressLine1Key = "LastDeliveryAddressLine1Key";
        private const string LastDeliveryAddressLine2Key = "LastDeliveryAddressLine2Key";
        private const string IsInUploadingProcessKey = "IsAppPausedKey";
        private const string IsUserAgreementApprovedKey = "IsUserAgreementApprovedKey";
        private const string IsAlreadyAppRatedKey = "IsAlreadyAppRatedKey";
        private const string LastOrderIdKey = "LastOrderIdKey";
        private const string LastDeepLinkKey = "LastDeepLinkKey";
        private const string DeepLinksKey = "DeepLinksKey";
        private const string LatestDeepLinksUpdateKey = "LastestDeepLinksUpdateKey";
        private const string CategoriesKey = "CategoriesKey";
        private const string PaymentStateKey = "PaymentStateKey";
        private const string BackendApiUrlKey = "BackendApiUrlKey";
        private const string WebUrlKey = "WebUrlKey";

        /// <summary>
        /// Turns DeepLinks, Categories and PaymentState to and from JSON text.
        /// </summary>
        private MvvmCross.Platform.Platform.IMvxJsonConverter _mvxJsonConverter;
        /// <summary>
        /// Receives the error written when the stored deep-link update time cannot be parsed.
        /// </summary>
        private MvvmCross.Platform.Platform.IMvxTrace _mvxTrace;

        public AppSettings(MvvmCross.Platform.Platform.IMvxJsonConverter mvxJsonConverter,
            MvvmCross.Platform.Platform.IMvxTrace mvxTrace)
        {
            _mvxJsonConverter = mvxJsonConverter;
            _mvxTrace = mvxTrace;
            // Runs on every construction but writes only when no id is stored yet, so the same id
            // is kept across launches.
            if (UserId == null)
            {
                // The id is the default 36-character GUID text followed by the 14-digit UTC time,
                // 50 characters in all.
                UserId = Guid.NewGuid().ToString() + DateTime.UtcNow.ToString("yyyyMMddHHmmss");
            }
        }

        public string UserId
        {
            get
            {
                // String properties use null as their fallback, so a missing key reads back as
                // null rather than an empty string.
                return Preferences.Get(UserIdKey, null);
            }
            set
            {
                Preferences.Set(UserIdKey, value);
            }
        }

        public string SelectedCountryCode
        {
            get
            {
                return Preferences.Get(SelectedCountryCodeKey, null);
            }
            set
            {
                Preferences.Set(SelectedCountryCodeKey, value);
            }
        }

        public string Email
        {
            get
            {
                return Preferences.Get(EmailKey, null);
            }
            set
            {
                Preferences.Set(EmailKey, value);
            }
        }

        public string Phone
        {
            get
            {
                return Preferences.Get(PhoneKey, null);
            }
            set
            {
                Preferences.Set(PhoneKey, value);
            }
        }

        public string FirstName
        {
            get
            {
                return Preferences.Get(FirstNameKey, null);
            }
            set
            {
                Preferences.Set(FirstNameKey, value);
            }
        }

        public string LastName
        {
            get
            {
                return Preferences.Get(LastNameKey, null);
            }
            set
            {
                Preferences.Set(LastNameKey, value);
            }
        }

        public string MiddleName
        {
            get
            {
                return Preferences.Get(MiddleNameKey, null);
            }
            set
            {
                Preferences.Set(MiddleNameKey, value);
            }
        }

        public UpdateUserViewModelPreferedCommunicationChannel? PreferedCommunicationChannel
        {
            get
            {
                // -1 is the unset marker. Any other stored int is cast to the enum as it is.
                int val = Preferences.Get(PreferedCommunicationChannelKey, -1);
                if (val == -1)
                {
                    return null;
                }
                return (UpdateUserViewModelPreferedCommunicationChannel)val;
            }
            set
            {
                // Null is stored as -1, which reads back as unset.
                Preferences.Set(PreferedCommunicationChannelKey, value == null ? -1 : (int)value);
            }
        }

        public string LastDeliveryCity
        {
            get
            {
                return Preferences.Get(LastDeliveryCityKey, null);
            }
            set
            {
                Preferences.Set(LastDeliveryCityKey, value);
            }
        }

        public string LastDeliveryZipCode
        {
            get
            {
                return Preferences.Get(LastDeliveryZipCodeKey, null);
            }
            set
            {
                Preferences.Set(LastDeliveryZipCodeKey, value);
            }
        }

        public string LastDeliveryAddressLine1
        {
            get
            {
                return Preferences.Get(LastDeliveryAddressLine1Key, null);
            }
            set
            {
                Preferences.Set(LastDeliveryAddressLine1Key, value);
            }
        }

        public string LastDeliveryAddressLine2
        {
            get
            {
                return Preferences.Get(LastDeliveryAddressLine2Key, null);
            }
            set
            {
                Preferences.Set(LastDeliveryAddressLine2Key, value);
            }
        }

        public bool IsInUploadingProcess
        {
            get
            {
                // Booleans read false until they are first written.
                return Preferences.Get(IsInUploadingProcessKey, false);
            }
            set
            {
                Preferences.Set(IsInUploadingProcessKey, value);
            }
        }

        public bool IsUserAgreementApproved
        {
            get
            {
                return Preferences.Get(IsUserAgreementApprovedKey, false);
            }
            set
            {
                Preferences.Set(IsUserAgreementApprovedKey, value);
            }
        }

        public bool IsAlreadyAppRated
        {
            get
            {
                return Preferences.Get(IsAlreadyAppRatedKey, false);
            }
            set
            {
                Preferences.Set(IsAlreadyAppRatedKey, value);
            }
        }

        public int LastOrderId
        {
            get
            {
                // Reads 0 when no order id has been stored.
                return Preferences.Get(LastOrderIdKey, 0);
            }
            set
            {
                Preferences.Set(LastOrderIdKey, value);
            }
        }

        public string LastDeepLink
        {
            get
            {
                return Preferences.Get(LastDeepLinkKey, null);
            }
            set
            {
                Preferences.Set(LastDeepLinkKey, value);
            }
        }

        public List<string> DeepLinks
        {
            get
            {
                // The third argument names a separate preference store, so deep links are kept
                // apart from the default store that most other keys use.
                var val = Preferences.Get(DeepLinksKey, null, "DeepLinks.json");
                if (string.IsNullOrEmpty(val))
                {
                    // Missing or empty text gives a new empty list rather than null. A change to
                    // the returned list is kept only after the list is assigned back through the
                    // setter.
                    return new List<string>();
                }
                return _mvxJsonConverter.DeserializeObject<List<string>>(val);
            }
            set
            {
                // The whole list is rewritten each time as one JSON string.
                var val = _mvxJsonConverter.SerializeObject(value);
                Preferences.Set(DeepLinksKey, val, "DeepLinks.json");
            }
        }

        public DateTime LatestDeepLinksUpdate
        {
            get
            {
                // Declared outside the try so the catch can log the text that failed to parse.
                string val = "";
                try
                {
                    // The fallback is DateTime.MinValue in the same format, so an unset key parses
                    // to MinValue without reaching the catch.
                    var def = DateTime.MinValue.ToString(DateTimeFormat, DateTimeFormatInfo.InvariantInfo);
                    val = Preferences.Get(LatestDeepLinksUpdateKey, def);
                    // The format holds no fraction or zone, so a stored time comes back in whole
                    // seconds with an unspecified kind. For example, a time set with 250 ms reads
                    // back 250 ms lower.
                    return DateTime.ParseExact(val, DateTimeFormat, DateTimeFormatInfo.InvariantInfo);
                }
                catch (Exception ex)
                {
                    // Text that does not match the format is logged together with the stored text,
                    // and the getter returns MinValue instead of throwing.
                    _mvxTrace.Trace(MvvmCross.Platform.Platform.MvxTraceLevel.Error, 
                        nameof(AppSettings), ex.Message + " val: " + val);
                    return DateTime.MinValue;
                }
            }
            set
            {
                // Formats with the invariant culture, as the getter parses.
                var s = value.ToString(DateTimeFormat, DateTimeFormatInfo.InvariantInfo);
                Preferences.Set(LatestDeepLinksUpdateKey, s);
            }
        }

        public List<CategoryViewModel> Categories
        {
            get
            {
                var val = Preferences.Get(CategoriesKey, null);
                // Unlike DeepLinks, a missing list gives null, which lets callers tell that no
                // categories are cached.
                if (string.IsNullOrEmpty(val))
                {
                    return null;
                }
                return _mvxJsonConverter.DeserializeObject<List<CategoryViewModel>>(val);
            }
            set
            {
                var val = _mvxJsonConverter.SerializeObject(value);
                Preferences.Set(CategoriesKey, val);
            }
        }
       
        public PaymentState PaymentState
        {
            get
            {
                // Kept in its own named store. Missing or empty text gives null, meaning no
                // payment state has been saved.
                var paymentStateSerialized = Preferences.Get(PaymentStateKey, null, "PaymentState.json");
                if (string.IsNullOrEmpty(paymentStateSerialized))
                {
                    return null;
                }
                return _mvxJsonConverter.DeserializeObject<PaymentState>(paymentStateSerialized);
            }
            set
            {
                string value_json = _mvxJsonConverter.SerializeObject(value);
                Preferences.Set(PaymentStateKey, value_json, "PaymentState.json");
            }
        }

        public string DefaultCountryCode
        {
            get
            {
                // A fixed value, not read from preferences.
                return "UA";
            }
        }

        public string DefaultCulture
        {
            get
            {
                // A fixed value, not read from preferences.
                return "en";
            }
        }

        public string WebUrl
        {
            get
            {
                // Returns the built-in address while nothing is stored under WebUrlKey. This class
                // has no setter for it.
                return Preferences.Get(WebUrlKey, "https://photoprint.example");
            }
        }

        public string BackendApiUrl
        {
            get
            {
                // The stored address, or the built-in one when unset, is the base that
                // FileUploadManager appends its files path to on each post.
                return Preferences.Get(BackendApiUrlKey, "https://api.photoprint.example");
            }
            set
            {
                Preferences.Set(BackendApiUrlKey, value);
            }
        }
    }
}
