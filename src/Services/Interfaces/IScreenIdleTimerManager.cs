namespace Renrador.Mobile.Core.Services.Interfaces
{
    public interface IScreenIdleTimerManager
    {
        /// <summary>
        /// Keeps the screen on, for example during uploads; ReleaseDisplay undoes this.
        /// </summary>
        void ActivateDisplay();

        void ReleaseDisplay();
    }
}
