// Stand-in for Mono.Android: the Android and Java.IO types that 002_Droid and the other stand-ins call.
// Every call reaches the one device of this process (AndroidDevice.Current).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Java.IO
{
    public class File
    {
        public File(string path) { AbsolutePath = path; }
        public string AbsolutePath { get; }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception e) { Exception = e; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        /// <summary>Raised on the UI thread for an exception that no app code caught.</summary>
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        internal static bool Raise(Exception e)
        {
            var args = new RaiseThrowableEventArgs(e);
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }
    }

    public static class ResourceIdManager
    {
        /// <summary>The ids in Resource.cs are the packaged ones already: there is no library table to merge.</summary>
        public static void UpdateIdValues() { }
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
    }

    public static class Log
    {
        public static int Error(string tag, string msg)
        {
            // The line goes to standard error as E/tag: msg, and the method returns 0 in this
            // stub, where Android's Log.e returns the number of bytes written.
            Console.Error.WriteLine($"E/{tag}: {msg}");
            return 0;
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string text) => new Uri(text);
        /// <summary>
        /// This takes everything after the last slash, query included, with no decoding. Android's
        /// Uri parses and decodes the path and gives null when there is no segment.
        /// </summary>
        public string LastPathSegment => text.Substring(text.LastIndexOf('/') + 1);
        public override string ToString() => text;
    }
}

namespace Android.OS
{
    public class Bundle { }

    public enum BuildVersionCodes { P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33 }

    public static class Build
    {
        public static string Serial => AndroidDevice.Current.Serial;

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)AndroidDevice.Current.SdkInt;
        }
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) =>
            new Java.IO.File(Path.Combine(AndroidDevice.Current.Folder, type));
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenLayout = 256, UiMode = 512, ScreenSize = 1024, SmallestScreenSize = 2048 }

    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Content.Res
{
    public class Configuration
    {
        public float FontScale { get; set; } = 1f;
        /// <summary>
        /// This resets only FontScale, whereas Android resets every field of the configuration.
        /// </summary>
        public void SetToDefaults() { FontScale = 1f; }
    }

    public class Resources
    {
        public Android.Util.DisplayMetrics DisplayMetrics => AndroidDevice.Current.Metrics;
        public Configuration Configuration { get; private set; } = new Configuration();
        /// <summary>
        /// The metrics argument is ignored here, while Android also applies the given display
        /// metrics.
        /// </summary>
        public void UpdateConfiguration(Configuration config, Android.Util.DisplayMetrics metrics) { Configuration = config; }
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        bool MoveToFirst();
        int GetColumnIndex(string columnName);
        long GetLong(int columnIndex);
    }
}

namespace Android.Content
{
    public enum TrimMemory { Complete = 80, Moderate = 60, Background = 40, UiHidden = 20, RunningCritical = 15, RunningLow = 10, RunningModerate = 5 }

    public class Context
    {
        public virtual Context ApplicationContext => Android.App.Application.Context;
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public Java.IO.File DataDir => new Java.IO.File(AndroidDevice.Current.Folder);
        public virtual Resources Resources => AndroidDevice.Current.Resources;
        public Permission CheckSelfPermission(string permission) =>
            AndroidDevice.Current.IsGranted(permission) ? Permission.Granted : Permission.Denied;
        public void StartActivity(Intent intent) => AndroidDevice.Current.StartActivity(intent);
    }

    public class Intent
    {
        public Intent(Context context, Type type) { Type = type; }
        public Type Type { get; }
    }

    public class ContentValues
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        public void Put(string key, string value) { Values[key] = value; }
    }

    public static class ContentUris
    {
        public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id) =>
            Android.Net.Uri.Parse(contentUri + "/" + id);
    }

    /// <summary>
    /// The MediaStore's Downloads table: each item is a file in the device folder, at
    /// relative_path/_display_name. Ids are handed out in the order the items are first seen.
    /// </summary>
    public class ContentResolver
    {
        static List<string> Items => AndroidDevice.Current.MediaItems;

        static Dictionary<string, string> Columns(int id)
        {
            var path = Items[id];
            var relative = Path.GetDirectoryName(path).Substring(AndroidDevice.Current.Folder.Length).TrimStart('/');
            return new Dictionary<string, string>
            {
                ["_id"] = id.ToString(),
                ["_display_name"] = Path.GetFileName(path),
                ["relative_path"] = relative + "/"
            };
        }

        /// <summary>
        /// The uri and sortOrder are ignored, and selection is read only as column=? terms joined
        /// by AND. Only _id, _display_name and relative_path exist, so naming mime_type in the
        /// projection or selection throws KeyNotFoundException here, unlike the real MediaStore.
        /// </summary>
        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var downloads = Path.Combine(AndroidDevice.Current.Folder, Android.OS.Environment.DirectoryDownloads);
            if (Directory.Exists(downloads))
                foreach (var file in Directory.GetFiles(downloads, "*", SearchOption.AllDirectories).Where(f => !Items.Contains(f)))
                    Items.Add(file);
            AndroidDevice.Current.SaveMediaItems();
            // The selection is "column=? AND column=?", each ? bound in order.
            var wanted = selection.Split(new[] { " AND " }, StringSplitOptions.None).Select(s => s.Split('=')[0].Trim()).ToArray();
            var rows = Enumerable.Range(0, Items.Count).Select(Columns)
                .Where(row => wanted.Select((column, i) => row[column] == selectionArgs[i]).All(match => match))
                .Select(row => projection.Select(column => row[column]).ToArray()).ToList();
            return new ListCursor(projection, rows);
        }

        /// <summary>
        /// The uri and mime_type are ignored. An existing file of the same name is emptied and
        /// listed again under a new id, where the real MediaStore gives the new item a different
        /// name.
        /// </summary>
        public Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values)
        {
            var dir = Path.Combine(AndroidDevice.Current.Folder, values.Values["relative_path"]);
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, values.Values["_display_name"]);
            System.IO.File.WriteAllBytes(path, new byte[0]);
            Items.Add(path);
            AndroidDevice.Current.SaveMediaItems();
            return ContentUris.WithAppendedId(uri, Items.Count - 1);
        }

        public Stream OpenOutputStream(Android.Net.Uri uri, string mode) =>
            new FileStream(Items[int.Parse(uri.LastPathSegment)], mode.Contains("a") ? FileMode.Append : FileMode.Create);

        sealed class ListCursor : Android.Database.ICursor
        {
            readonly string[] columns;
            readonly List<string[]> rows;
            int position = -1;
            public ListCursor(string[] columns, List<string[]> rows) { this.columns = columns; this.rows = rows; }
            public bool MoveToFirst() { position = 0; return rows.Count > 0; }
            public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);
            public long GetLong(int columnIndex) => long.Parse(rows[position][columnIndex]);
            public void Dispose() { }
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";
            /// <summary>
            /// Only android_id gives a value in this stub; every other name gives null, unlike
            /// Android's settings table.
            /// </summary>
            public static string GetString(ContentResolver resolver, string name) =>
                name == AndroidId ? AndroidDevice.Current.AndroidId : null;
        }
    }

    public static class MediaStore
    {
        public static class IMediaColumns
        {
            public const string Id = "_id";
            public const string DisplayName = "_display_name";
            public const string MimeType = "mime_type";
            public const string RelativePath = "relative_path";
        }

        public static class Downloads
        {
            public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/downloads");
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast
    {
        readonly string text;
        Toast(string text) { this.text = text; }
        /// <summary>
        /// The context and duration are dropped: Show records only the text on the device.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public void Show() => AndroidDevice.Current.ShowToast(text);
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
        public override Context ApplicationContext => this;
        public static SynchronizationContext SynchronizationContext => AndroidDevice.Current.UiContext;
    }

    public class Activity : Context
    {
        public bool IsFinishing { get; internal set; }
        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnPause() { }
        protected internal virtual void OnStop() { }
        protected internal virtual void OnDestroy() { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnLowMemory() { }
        public virtual void OnTrimMemory(TrimMemory level) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
        public void Finish() => AndroidDevice.Current.Finish(this);
        public void RequestPermissions(string[] permissions, int requestCode) =>
            AndroidDevice.Current.RequestPermissions(this, permissions, requestCode);
    }
}
