/*
 * Gives the current culture and a settable current region.
 */
using System.Globalization;

namespace Renrador.Mobile.Core.Services.Interfaces
{
    public interface ILocalizeService
    {
        CultureInfo CurrentCultureInfo { get; }
        RegionInfo CurrentRegionInfo { get; set; }
    }
}
