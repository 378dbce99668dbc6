// Stand-in for the phone's screen information (Xamarin.Forms DeviceInfo of a phone head).
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    /// <summary>
    /// A portrait phone screen of 360 x 640 units at scale 3 (1080 x 1920 pixels).
    /// </summary>
    internal class PhoneDeviceInfo : DeviceInfo
    {
        public PhoneDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }
}
