// Stand-in for Xamarin.Essentials 0.8-preview DeviceInfo (the served 1.8.1 build needs a phone and
// gives Platform and Idiom as structs): the stand-in phone is a virtual Android 9 phone, as
// Device.RuntimePlatform reports "Android" here.
using System;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Facts about the phone the app runs on.
    /// </summary>
    public static class DeviceInfo
    {
        public static string Model => "Stand-in Phone";

        public static string Manufacturer => "Renrador";

        public static string Name => "Stand-in phone";

        public static string VersionString => "9.0";

        public static Version Version => new Version(9, 0);

        public static string Platform => "Android";

        public static string Idiom => "Phone";

        public static DeviceType DeviceType => DeviceType.Virtual;
    }

    /// <summary>
    /// Whether the phone is a real device or an emulator.
    /// </summary>
    public enum DeviceType
    {
        Unknown,
        Physical,
        Virtual
    }
}
