/*
 * Fixed ids for notifications, so a later CancelNotification call can target the same
 * notification.
 */
namespace Renrador.Mobile.Core.Services.Interfaces
{
    public static class NotificationIds
    {
        public const int FilesNotUploadedId = 1;
        public const int OrderAcceptedId = 2;
        public const int PaymentInvoiceSentId = 100;
        public const int UnhandledExceptionId = 999;
    }
}
