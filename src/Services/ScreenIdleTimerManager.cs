/*
 * Asks Xamarin.Essentials ScreenLock to keep the display awake or to let it sleep again.
 */
using Renrador.Mobile.Core.Services.Interfaces;
using Xamarin.Essentials;

namespace Renrador.Mobile.Core.Services
{
	public class ScreenIdleTimerManager : IScreenIdleTimerManager
	{
		public void ActivateDisplay()
		{
			ScreenLock.RequestActive();
		}

		public void ReleaseDisplay()
		{
			ScreenLock.RequestRelease();
		}
	}
}
