/*
 * Exposes Xamarin.Essentials device information through IDeviceInfo. Each property reads the
 * platform value on every access.
 */
using Renrador.Mobile.Core.Services.Interfaces;
using System;
using Xamarin.Essentials;

namespace Renrador.Mobile.Core.Services
{
    public class DeviceInfoImpl : IDeviceInfo
    {
        /// <summary>
        /// All properties are virtual, so a subclass can replace any single value while the rest
        /// still come from the platform.
        /// </summary>
        public virtual string Model => DeviceInfo.Model;
        public virtual string Manufacturer => DeviceInfo.Manufacturer;

        public virtual string Name => DeviceInfo.Name;

        public virtual string VersionString => DeviceInfo.VersionString;

        /// <summary>
        /// Maps to DeviceInfo.Version, the parsed form of VersionString.
        /// </summary>
        public virtual Version VersionNumber => DeviceInfo.Version;

        public virtual string Platform => DeviceInfo.Platform;

        public virtual string Idiom => DeviceInfo.Idiom;

        public virtual DeviceType DeviceType => DeviceInfo.DeviceType;
    }
}
