// Stand-in for the Android device: it starts activities on one UI thread, shows toasts, asks the
// person for permissions and keeps its storage in one folder. The screen (Xamarin.Forms' Android
// platform stand-in) and the tests drive it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Android
{
    public sealed class AndroidDevice : IDisposable
    {
        public static AndroidDevice Current { get; private set; }

        /// <summary>Holds the preferences, Download/ and the MediaStore's Downloads items.</summary>
        public string Folder { get; }
        public int SdkInt { get; set; } = 33;
        public string Serial { get; set; } = "unknown";
        public string AndroidId { get; set; } = "";
        public Android.Util.DisplayMetrics Metrics { get; } = new Android.Util.DisplayMetrics { WidthPixels = 1080, HeightPixels = 2340, Density = 2.625f };
        public Content.Res.Resources Resources { get; } = new Content.Res.Resources();
        public SynchronizationContext UiContext => ui;
        public List<string> Toasts { get; } = new List<string>();
        /// <summary>The permission the device is asking the person about, or null.</summary>
        public string AskedPermission => requests.FirstOrDefault()?.Asked;
        public List<Activity> Activities { get; } = new List<Activity>();
        /// <summary>Set by the screen: true while it waits for the person (an alert or a popup).</summary>
        public Func<bool> ScreenWaits { get; set; } = () => false;
        /// <summary>Runs on the UI thread after each piece of work.</summary>
        public Action AfterWork { get; set; } = () => { };
        /// <summary>The MediaStore's Downloads items, kept in the device folder: an item's id is its line.</summary>
        internal List<string> MediaItems { get; }
        internal void SaveMediaItems() => File.WriteAllLines(Path.Combine(Folder, "media_store.txt"), MediaItems);

        readonly UiThread ui = new UiThread();
        readonly HashSet<string> granted = new HashSet<string>();
        readonly List<PermissionRequest> requests = new List<PermissionRequest>();
        string[] declared = new string[0];
        Exception crash;

        /// <summary>Settings come from DEVICE_FOLDER, DEVICE_SDK, DEVICE_SERIAL and DEVICE_ANDROID_ID.</summary>
        public AndroidDevice(string folder = null)
        {
            Folder = Path.GetFullPath(folder ?? System.Environment.GetEnvironmentVariable("DEVICE_FOLDER") ?? "device");
            Directory.CreateDirectory(Folder);
            var media = Path.Combine(Folder, "media_store.txt");
            MediaItems = File.Exists(media) ? File.ReadAllLines(media).ToList() : new List<string>();
            if (int.TryParse(System.Environment.GetEnvironmentVariable("DEVICE_SDK"), out var sdk)) SdkInt = sdk;
            Serial = System.Environment.GetEnvironmentVariable("DEVICE_SERIAL") ?? Serial;
            AndroidId = System.Environment.GetEnvironmentVariable("DEVICE_ANDROID_ID") ?? AndroidId;
            Current?.Dispose();
            Current = this;
            ui.Device = this;
        }

        /// <summary>What tapping the app icon does: starts the activity marked MainLauncher.</summary>
        public void Launch(Assembly app)
        {
            var manifest = Path.Combine(Path.GetDirectoryName(app.Location), "AndroidManifest.xml");
            XNamespace android = "http://schemas.android.com/apk/res/android";
            declared = XDocument.Load(manifest).Descendants("uses-permission").Select(p => (string)p.Attribute(android + "name")).ToArray();
            var launcher = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            StartActivity(new Intent(Application.Context, launcher));
            RunUntilIdle();
            // A NoHistory launcher (a splash) hands on to the next activity from a background task.
            for (int i = 0; i < 500 && Activities.LastOrDefault()?.GetType() == launcher && launcher.GetCustomAttribute<ActivityAttribute>().NoHistory; i++)
                Thread.Sleep(10);
            RunUntilIdle();
        }

        public void StartActivity(Intent intent) => Post(() =>
        {
            var previous = Activities.LastOrDefault();
            var activity = (Activity)Activator.CreateInstance(intent.Type);
            Activities.Add(activity);
            activity.OnCreate(null);
            if (previous != null)
            {
                previous.OnPause();
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) Finish(previous);
                else previous.OnStop();
            }
            activity.OnResume();
        });

        public void Finish(Activity activity)
        {
            if (!Activities.Remove(activity)) return;
            activity.IsFinishing = true;
            activity.OnPause();
            activity.OnStop();
            activity.OnDestroy();
        }

        /// <summary>The back key goes to the activity in front.</summary>
        public void Back() => Post(() => Activities.LastOrDefault()?.OnBackPressed());

        public void ShowToast(string text)
        {
            lock (Toasts) Toasts.Add(text);
        }

        public bool IsGranted(string permission) => granted.Contains(permission);

        internal void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            var request = new PermissionRequest { Activity = activity, Names = permissions, Code = requestCode, Results = new Permission[permissions.Length] };
            lock (requests) requests.Add(request);
            Advance(request);
        }

        /// <summary>The person's answer to the permission asked now.</summary>
        public void AnswerPermission(bool allow)
        {
            var request = requests.First();
            if (allow) granted.Add(request.Asked);
            request.Results[request.Next] = allow ? Permission.Granted : Permission.Denied;
            request.Next++;
            Advance(request);
        }

        /// <summary>Asks for the next permission of the request that the manifest declares and that is not
        /// granted yet; the others are answered at once. When all are answered the activity hears of it.</summary>
        void Advance(PermissionRequest request)
        {
            for (; request.Next < request.Names.Length; request.Next++)
            {
                var name = request.Names[request.Next];
                if (!declared.Contains(name)) request.Results[request.Next] = Permission.Denied;
                else if (granted.Contains(name)) request.Results[request.Next] = Permission.Granted;
                else return;
            }
            lock (requests) requests.Remove(request);
            Post(() => request.Activity.OnRequestPermissionsResult(request.Code, request.Names, request.Results));
        }

        public void Post(Action action) => ui.Post(_ => action(), null);

        /// <summary>Waits until the UI thread has no work left and no operation runs that is not
        /// waiting for the person; rethrows what crashed the app.</summary>
        public void RunUntilIdle(int timeoutMs = 60000)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!ui.Idle(AskedPermission != null || ScreenWaits()))
            {
                if (crash != null) break;
                if (DateTime.UtcNow > deadline) throw new TimeoutException("The app did not settle.");
                Thread.Sleep(10);
            }
            var failure = Interlocked.Exchange(ref crash, null);
            if (failure != null) throw new InvalidOperationException("The app crashed.", failure);
        }

        public void Dispose()
        {
            ui.Stop();
            if (Current == this) Current = null;
        }

        internal void Crash(Exception e)
        {
            if (!Runtime.AndroidEnvironment.Raise(e)) crash = e;
        }

        sealed class PermissionRequest
        {
            public Activity Activity;
            public string[] Names;
            public int Code;
            public Permission[] Results;
            public int Next;
            public string Asked => Next < Names.Length ? Names[Next] : null;
        }

        /// <summary>The UI thread: one queue of work, and a count of the async void operations started on it.</summary>
        sealed class UiThread : SynchronizationContext
        {
            const int QuietMs = 100;
            readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
            readonly Thread thread;
            int operations, busy;
            DateTime lastWork = DateTime.UtcNow;
            public AndroidDevice Device;

            public UiThread()
            {
                thread = new Thread(Run) { IsBackground = true, Name = "UI" };
                thread.Start();
            }

            void Run()
            {
                SetSynchronizationContext(this);
                foreach (var (callback, state) in queue.GetConsumingEnumerable())
                {
                    Interlocked.Exchange(ref busy, 1);
                    try { callback(state); Device.AfterWork(); }
                    catch (Exception e) { Device.Crash(e); }
                    lastWork = DateTime.UtcNow;
                    Interlocked.Exchange(ref busy, 0);
                }
            }

            public bool Idle(bool personAsked) =>
                queue.Count == 0 && busy == 0 && (DateTime.UtcNow - lastWork).TotalMilliseconds > QuietMs
                && (operations == 0 || personAsked);

            public override void Post(SendOrPostCallback d, object state)
            {
                lastWork = DateTime.UtcNow;
                if (!queue.IsAddingCompleted) queue.Add((d, state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == thread) { d(state); return; }
                if (queue.IsAddingCompleted) throw new ObjectDisposedException("device");
                using (var done = new ManualResetEventSlim())
                {
                    Post(s => { try { d(s); } finally { done.Set(); } }, state);
                    done.Wait();
                }
            }

            public override void OperationStarted() => Interlocked.Increment(ref operations);
            public override void OperationCompleted() => Interlocked.Decrement(ref operations);
            public override SynchronizationContext CreateCopy() => this;
            public void Stop() => queue.CompleteAdding();
        }
    }
}
