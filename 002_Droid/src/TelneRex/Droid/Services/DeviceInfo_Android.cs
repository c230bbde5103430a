/*
 * Implements IDeviceInfo by returning the device's numeric Android API level, and registers with
 * the Xamarin.Forms DependencyService.
 */
using TelneRex.Services;

[assembly: Xamarin.Forms.Dependency(typeof(TelneRex.Droid.Services.DeviceInfo_Android))]

namespace TelneRex.Droid.Services
{
    public class DeviceInfo_Android : IDeviceInfo
    {
        public int GetAndroidSdkVersion()
        {
            return (int)Android.OS.Build.VERSION.SdkInt;
        }
    }
}
