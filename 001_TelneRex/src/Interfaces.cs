using System;
using System.Threading.Tasks;

namespace TelneRex
{
    /// <summary>
    /// Short and long messages at the bottom of the screen (MessageAndroid shows them as toasts).
    /// </summary>
    public interface IMessage
    {
        void LongAlert(string message);
        void ShortAlert(string message);
    }
}

namespace TelneRex.Services
{
    public interface IDeviceInfo
    {
        int GetAndroidSdkVersion();
    }

    /// <summary>
    /// The device's log file (AppLogger writes through MainActivity.Logger).
    /// </summary>
    public interface IAppLogger
    {
        void Info(string msg);
        void Warn(string msg);
        void Error(string msg);
        void Error(Exception ex, string msg = null);
    }

    public interface ScanService
    {
        Task<string> ScanAsync();
    }
}
