using System;
using System.Globalization;
using Renrador.Mobile.Core.Services.Interfaces;

namespace Renrador.Host
{
    /// <summary>
    /// The phone's language and region: English texts, the region the app switches to by country.
    /// </summary>
    public class LocalizeService : ILocalizeService
    {
        public LocalizeService(string culture)
        {
            CurrentCultureInfo = new CultureInfo(culture);
            CurrentRegionInfo = new RegionInfo(CurrentCultureInfo.Name);
        }

        public CultureInfo CurrentCultureInfo { get; }

        public RegionInfo CurrentRegionInfo { get; set; }
    }

    /// <summary>
    /// The app's window: a phone screen; closing the app ends the host.
    /// </summary>
    public class AppManager : IAppManager
    {
        public event Action Closed;

        public string AppName => "Renrador";

        public double WindowWidth => 360;

        public double WindowHeight => 640;

        /// <summary>
        /// The operating system's app-link index is not on this machine.
        /// </summary>
        public bool IsDeepLinksAvailable => false;

        public void CloseApp()
        {
            Console.WriteLine("[app] closed");
            Closed?.Invoke();
        }

        public void NativeLog(string tag, string message) => Console.WriteLine($"[{tag}] {message}");
    }

    /// <summary>
    /// Local notifications, written to the output.
    /// </summary>
    public class NotificationManager : INotificationManager
    {
        public void RequestAuthorization() => Console.WriteLine("[notification] authorization requested");

        public void ShowNotification(string title, string body, int id, DateTime notifyTime) =>
            Console.WriteLine($"[notification] #{id} at {notifyTime:t}: {title} | {body}");

        public void CancelNotification(int id) => Console.WriteLine($"[notification] #{id} cancelled");
    }

    /// <summary>
    /// The store's rating page, written to the output.
    /// </summary>
    public class StoreReview : IStoreReview
    {
        public void OpenStoreReviewPage() => Console.WriteLine("[store] review page opened");
    }
}
