/*
 * Holds the payer name and payment time entered for a manual bank card transfer and validates both
 * as required fields on every change. Each setter skips a value that is unchanged by ordinal
 * comparison; otherwise it stores, validates and notifies. The validation override then re-raises
 * IsSubmitEnabled, so the submit state follows HasErrors. TryInitNulledFields turns nulls into
 * empty strings through the setters, which runs validation and flags both fields as empty.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using Renrador.Mobile.Core.Validation;

namespace Renrador.Mobile.Core.ViewModels.Modules.Payments
{
    public class ManualBankCardTransferPaymentRefData : ValidationBase
    {
        private string _payerName;

        private string _paymentTime;

        public void TryInitNulledFields()
        {
            PayerName = PayerName ?? string.Empty;
            PaymentTime = PaymentTime ?? string.Empty;
        }

        /// <summary>
        /// Recomputed on every read: the current local time in the current culture's short time
        /// pattern.
        /// </summary>
        public string PaymentTimePlaceholder => DateTime.Now.ToString("t");

        [Required(ErrorMessage = "ManualBankCardTransfer_PayerNameIsEmpty")]
        public string PayerName
        {
            get => _payerName;
            set
            {
                if (string.Equals(_payerName, value, StringComparison.Ordinal)) return;

                _payerName = value;
                ValidateProperty(value);
                RaisePropertyChanged(() => PayerName);
            }
        }

        [Required(ErrorMessage = "ManualBankCardTransfer_PaymentTimeIsEmpty")]
        public string PaymentTime
        {
            get => _paymentTime;
            set
            {
                if (string.Equals(_paymentTime, value, StringComparison.Ordinal)) return;

                _paymentTime = value;
                ValidateProperty(value);
                RaisePropertyChanged(() => PaymentTime);
            }
        }

        /// <summary>
        /// Called from the setters, with CallerMemberName filling in PayerName or PaymentTime, so
        /// each error is recorded against the property that changed.
        /// </summary>
        protected override void ValidateProperty(object value, [CallerMemberName] string propertyName = null)
        {
            base.ValidateProperty(value, propertyName);
            RaisePropertyChanged(() => IsSubmitEnabled);
        }

        public bool IsSubmitEnabled => !HasErrors;
    }
}
