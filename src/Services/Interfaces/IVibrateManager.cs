/*
 * Makes the device vibrate; the call takes no duration or pattern.
 */
namespace Renrador.Mobile.Core.Services.Interfaces
{
    public interface IVibrateManager
    {
        void Vibrate();
    }
}
