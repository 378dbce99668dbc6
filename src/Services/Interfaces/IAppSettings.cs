/*
 * Holds user and app state: identity and contact details, backend and web addresses, the selected
 * country, the last order and delivery address, deep links with their update time, and cached
 * categories. It also holds flags for user agreement, app rating, upload progress and payment
 * state.
 */
using Renrador.Mobile.Core.PaymentModules;
using Renrador.Mobile.Core.Swagger;
using System;
using System.Collections.Generic;

namespace Renrador.Mobile.Core.Services.Interfaces
{
    public interface IAppSettings
    {
        string UserId { get; set; }
        /// <summary>
        /// The default country and culture have getters only, so callers cannot change them;
        /// SelectedCountryCode is the settable value.
        /// </summary>
        string DefaultCountryCode { get; }
        string DefaultCulture { get; }
        string SelectedCountryCode { get; set; }
        string BackendApiUrl { get; set; }
        string WebUrl { get; }
        int LastOrderId { get; set; }
        string LastDeepLink { get; set; }
        List<string> DeepLinks { get; set; }
        /// <summary>
        /// Time of the last update to the DeepLinks list above.
        /// </summary>
        DateTime LatestDeepLinksUpdate { get; set; }
        List<CategoryViewModel> Categories { get; set; }
        string Email { get; set; }
        string Phone { get; set; }
        string FirstName { get; set; }
        string LastName { get; set; }
        string MiddleName { get; set; }
        UpdateUserViewModelPreferedCommunicationChannel? PreferedCommunicationChannel { get; set; }
        string LastDeliveryCity { get; set; }
        string LastDeliveryZipCode { get; set; }
        string LastDeliveryAddressLine1 { get; set; }
        string LastDeliveryAddressLine2 { get; set; }
        bool IsUserAgreementApproved { get; set; }
        bool IsAlreadyAppRated { get; set; }
        bool IsInUploadingProcess { get; set; }
        PaymentState PaymentState { get; set; }
    }
}
