// Stand-in for Xamarin.Forms' Android platform: Forms.Init installs the platform services on the
// device's UI thread, and FormsAppCompatActivity loads the application onto the screen.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices();
            // The idiom is always Phone in this stub, whereas Xamarin.Forms on Android picks Phone
            // or Tablet from the size of the screen.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            Screen.Listen();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application application;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            Application.SetCurrentApplication(application);
            Screen.Current = new Screen(AndroidDevice.Current, application);
        }

        /// <summary>The back key goes to the modal page in front, else to MainPage; what they leave
        /// unhandled closes a modal page or finishes the activity.</summary>
        public override void OnBackPressed()
        {
            var modal = application?.MainPage?.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed()) application.MainPage.Navigation.PopModalAsync();
                return;
            }
            if (application?.MainPage?.SendBackButtonPressed() == true) return;
            base.OnBackPressed();
        }
    }

    sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    sealed class UiTicker : Ticker
    {
        Timer timer;
        protected override void EnableTimer() =>
            timer = new Timer(_ => AndroidDevice.Current?.Post(() => SendSignals()), null, 16, 16);
        protected override void DisableTimer() => timer?.Dispose();
    }

    sealed class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired => SynchronizationContext.Current != AndroidDevice.Current.UiContext;
        /// <summary>
        /// Always Light in this stub, while Xamarin.Forms reads the device's night mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => AndroidDevice.Current.Post(action);
        public Ticker CreateTicker() => new UiTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        /// <summary>Android's sizes in sp.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Body => 16, NamedSize.Caption => 12, NamedSize.Title => 24, NamedSize.Subtitle => 16, NamedSize.Header => 14,
            _ => 14,
        };

        public Color GetNamedColor(string name) => Color.Default;
        /// <summary>
        /// The cancellation token is ignored in this stub, unlike Xamarin.Forms, which passes it on
        /// to the HTTP request.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri);
        public IIsolatedStorageFile GetUserStoreForApplication() => new DeviceStorage();
        /// <summary>
        /// Only shows a toast that names the URI, whereas Xamarin.Forms starts an Android view
        /// intent that opens it.
        /// </summary>
        public void OpenUriAction(Uri uri) => AndroidDevice.Current.ShowToast("open " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => AndroidDevice.Current.Post(() => { if (!callback()) timer.Dispose(); }), null, interval, interval);
        }

        public void QuitApplication() => AndroidDevice.Current.Activities.ToList().ForEach(a => a.Finish());

        /// <summary>A rough text measure: 8 units a character, one line high.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(8 * ((view as Label)?.Text?.Length ?? 1), 40));
    }

    /// <summary>The app's own store, a folder in the device folder.</summary>
    sealed class DeviceStorage : IIsolatedStorageFile
    {
        static string Full(string path) => Path.Combine(AndroidDevice.Current.Folder, "files", path);
        public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
