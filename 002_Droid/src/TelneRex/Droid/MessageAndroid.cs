/*
 * Registers MessageAndroid with the Xamarin.Forms DependencyService, so shared code that resolves
 * IMessage shows Android toasts; both methods use the application context and differ only in Long
 * versus Short duration.
 */
[assembly: Xamarin.Forms.Dependency(typeof(TelneRex.Droid.MessageAndroid))]
namespace TelneRex.Droid
{
    public class MessageAndroid : IMessage
    {
        public void LongAlert(string message)
        {
            Android.Widget.Toast.MakeText(Android.App.Application.Context, message, Android.Widget.ToastLength.Long).Show();
        }

        public void ShortAlert(string message)
        {
            Android.Widget.Toast.MakeText(Android.App.Application.Context, message, Android.Widget.ToastLength.Short).Show();
        }
    }
}
