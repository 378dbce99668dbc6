/*
 * Returns the mobile network's ISO country code as a string.
 */
namespace Renrador.Mobile.Core.Services.Interfaces
{
    public interface ITelephonyManager
    {
        string GetNetworkCountryIso();
    }
}
