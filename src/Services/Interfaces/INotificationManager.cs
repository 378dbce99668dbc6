/*
 * Asks for notification permission, and shows or cancels notifications by integer id.
 */
using System;

namespace Renrador.Mobile.Core.Services.Interfaces
{
    public interface INotificationManager
    {
        void RequestAuthorization();
        void ShowNotification(string title, string body, int id, DateTime notifyTime);

        void CancelNotification(int id);
    }
}
