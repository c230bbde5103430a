/*
 * Launcher activity, locked to portrait under the splash theme, that hands off to MainActivity
 * after each resume. NoHistory keeps it off the back stack, so going back from MainActivity does
 * not return here.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using System.Threading.Tasks;

namespace TelneRex.Droid
{
    [Activity(Label = "샘플앱", MainLauncher = true, NoHistory = true, Theme = "@style/Theme.Splash", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        protected override void OnResume()
        {
            base.OnResume();

            // The task is started but not awaited, so OnResume returns without waiting for
            // MainActivity to launch.
            Task startupWork = new Task(() => { SimulateStartup(); });
            startupWork.Start();
        }

        async Task SimulateStartup()
        {
            await Task.Delay(10);
            StartActivity(new Intent(Android.App.Application.Context, typeof(MainActivity)));
        }

       
    }
}
