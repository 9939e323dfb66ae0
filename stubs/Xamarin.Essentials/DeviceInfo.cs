// Stand-in for Xamarin.Essentials' DeviceInfo and DevicePlatform (the served package has no plain-.NET
// implementation): the platform is the one Xamarin.Forms was started with (Device.RuntimePlatform).
namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static DevicePlatform Platform => new DevicePlatform(Xamarin.Forms.Device.RuntimePlatform);
    }

    /// <summary>
    /// Only Android and iOS are predefined here, unlike Xamarin.Essentials, which also has macOS,
    /// tvOS, watchOS, Tizen, UWP and Unknown.
    /// </summary>
    public readonly struct DevicePlatform
    {
        readonly string devicePlatform;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public DevicePlatform(string devicePlatform)
        {
            this.devicePlatform = devicePlatform;
        }

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);

        public bool Equals(DevicePlatform other) => string.Equals(devicePlatform, other.devicePlatform, System.StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => devicePlatform == null ? 0 : devicePlatform.GetHashCode();

        public override string ToString() => devicePlatform ?? string.Empty;
    }
}
