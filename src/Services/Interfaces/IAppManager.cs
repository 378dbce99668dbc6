/*
 * Gives the app name and window size, and can close the app, write native logs and report
 * deep-link support.
 */
namespace Renrador.Mobile.Core.Services.Interfaces
{
    public interface IAppManager
    {
        string AppName { get; }
        double WindowWidth { get; }
        double WindowHeight { get; }
        void CloseApp();

        void NativeLog(string tag, string message);

        bool IsDeepLinksAvailable { get; }
    }
}
