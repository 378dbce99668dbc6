/*
 * Describes the device: model, maker, name, OS version as text and as a Version, platform, idiom
 * and device type.
 */
using Xamarin.Essentials;
using Version = System.Version;

namespace Renrador.Mobile.Core.Services.Interfaces
{
    public interface IDeviceInfo
    {
        string Model { get; }

        string Manufacturer { get; }

        string Name { get; }

        string VersionString { get; }

        Version VersionNumber { get; }

        string Platform { get; }

        string Idiom { get; }

        DeviceType DeviceType { get; }
    }
}
