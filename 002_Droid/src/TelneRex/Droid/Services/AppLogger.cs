/*
 * Implements IAppLogger for Android by passing each call unchanged to the static
 * MainActivity.Logger. It registers with the Xamarin.Forms DependencyService so shared code can
 * resolve it.
 */
using TelneRex.Services;
using System;

[assembly: Xamarin.Forms.Dependency(typeof(TelneRex.Droid.Services.AppLogger))]

namespace TelneRex.Droid.Services
{
    public class AppLogger : IAppLogger
    {
        public AppLogger()
        {
        }
        public void Info(string msg)
        {
            MainActivity.Logger.Info(msg);
        }
        public void Warn(string msg)
        {
            MainActivity.Logger.Warn(msg);
        }
        public void Error(string msg)
        {
            MainActivity.Logger.Error(msg);
        }
        /// <summary>
        /// When msg is omitted, null is passed on to the logger as is.
        /// </summary>
        public void Error(Exception ex, string msg = null)
        {
            MainActivity.Logger.Error(ex, msg);
        }
    }
}
