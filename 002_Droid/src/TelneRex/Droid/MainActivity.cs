/*
 * Hosts the Xamarin.Forms app in one portrait Android activity and sends lifecycle events and
 * unhandled exceptions to a file logger. OnCreate first settles on a device identifier, which
 * becomes the log file's base name. It then starts the Logger before Xamarin.Essentials, Forms and
 * the barcode renderer, so failures during startup can still be recorded. The nested Logger keeps
 * shared static state under one lock: each Write checks the current day, switches the daily file
 * name when the day changes, and appends one line under Download/<subdir>, through MediaStore on
 * Android 10 and later or through a direct file path below that.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Plugin.Permissions;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Runtime;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using TelneRex;
using Xamarin.CommunityToolkit.Extensions;

namespace TelneRex.Droid
{
    [Activity(Label = "담소주니", Icon = "@mipmap/juni_icon", Theme = "@style/MainTheme", MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenLayout | global::Android.Content.PM.ConfigChanges.UiMode | global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.SmallestScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Holds "INIT OS" only until OnCreate replaces it; the value then becomes the log file
        /// base name.
        /// </summary>
        public static string serial = "INIT OS";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Build.Serial can come back empty or as "unknown" when the app cannot read it, so
            // both cases fall back to the settings ID.
            serial = Android.OS.Build.Serial;
            if (string.IsNullOrEmpty(serial) || serial.Equals("unknown", StringComparison.OrdinalIgnoreCase))
            {
                serial = GetStableDeviceId(this);
            }

            // Logger.Init ignores every call after the first, so the serial chosen on the first
            // OnCreate names the log files for the whole process, even if the activity is
            // recreated.
            Logger.Init(this, downloadSubDir: "JuNiLogs", fileBaseName: serial);
            Logger.Info("=== App Start ===");

            // 전역 예외 훅
            AndroidEnvironment.UnhandledExceptionRaiser += (s, e) =>
            {
                Logger.Error(e.Exception, "[AndroidEnvironment.UnhandledExceptionRaiser]");
            };

            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                Logger.Error(e.ExceptionObject as Exception ?? new Exception("UnhandledException"));
            };

            TaskScheduler.UnobservedTaskException += (s, e) =>
            {
                Logger.Error(e.Exception, "[TaskScheduler.UnobservedTaskException]");
                // Marking the exception observed keeps the runtime from escalating it after it has
                // been logged.
                e.SetObserved();
            };

            // Essentials and Forms are initialized here because LoadApplication builds App, which
            // may use them.
            Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

            // Dividing pixels by density gives device-independent units, e.g. 2400 px at density
            // 3.0 becomes 800.
            App.ScreenHeight = (int)(Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density);
            App.ScreenWidth = (int)(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density);

            // The scanner renderers are registered before LoadApplication creates the Forms pages
            // that may use them.
            BarcodeScanner.Mobile.Droid.RendererInitializer.Init();

            LoadApplication(new App());
        }

    /// <summary>
    /// Returns the settings ANDROID_ID, or the fixed text "UNKNOWN_ANDROID_ID" when that is empty,
    /// so callers never get null or an empty name.
    /// </summary>
    public static string GetStableDeviceId(Context ctx)
    {
        // Best-effort: ANDROID_ID (resets on factory reset, can vary per user/app signing in some cases)
        var androidId = Android.Provider.Settings.Secure.GetString(ctx.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
        if (!string.IsNullOrEmpty(androidId))
            return androidId;

        return "UNKNOWN_ANDROID_ID";
    }


        /// <summary>
        /// Passes the permission result to both Xamarin.Essentials and Plugin.Permissions, so
        /// pending permission requests in either library can complete.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Each read builds a default Configuration and applies it to the base resources, so
        /// settings such as the user's font scale are replaced by defaults before the resources are
        /// used; the DisplayMetrics passed back in are left as they were.
        /// </summary>
        public override Android.Content.Res.Resources Resources
        {
            get
            {
                var res = base.Resources;
                var config = new Android.Content.Res.Configuration();
                config.SetToDefaults();
                res.UpdateConfiguration(config, res.DisplayMetrics);

                return res;
            }
        }
    
        public override void OnBackPressed()
        {
            // 원인 찾기용: 기본 뒤로가기는 Activity finish로 갈 수 있다.
            Logger.Info("[OnBackPressed] user requested finish");
            base.OnBackPressed();
        }

        protected override void OnDestroy()
        {
            // IsFinishing separates a finish requested by the user or the code from the system
            // tearing the activity down for other reasons.
            Logger.Info($"[OnDestroy] IsFinishing={IsFinishing}");
            base.OnDestroy();
        }
        protected override void OnPause()
    {
        Logger.Info("[OnPause]");
        base.OnPause();
    }

    protected override void OnStop()
        {
            Logger.Info("[OnStop]");
            base.OnStop();
        }

        public override void OnLowMemory()
        {
            Logger.Warn("[OnLowMemory]");
            base.OnLowMemory();
        }

        public override void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
            // Logging the level shows how severe the memory pressure reported by the system was.
            Logger.Warn($"[OnTrimMemory] level={level}");
            base.OnTrimMemory(level);
        }




        /// <summary>
        /// CI 기밀보안 대응 == 텍스트 로그 파일 다운로드 폴더에 넘겨주기
        /// </summary>
        /// 
        [Register("com.teldalor.telnerex.Logger")]
        public static class Logger
        {
            /// <summary>
            /// Guards the day check, the file-name switch and the write in Write, so concurrent log
            /// calls each append whole lines to the same daily file.
            /// </summary>
            private static readonly object _lock = new object();
            /// <summary>
            /// Set before anything else in Init, so a second call keeps the first context, folder
            /// and base name.
            /// </summary>
            private static bool _inited;

            /// <summary>
            /// Keeps the application context rather than the activity, so logging continues after
            /// the activity is destroyed; while it is null, writes are dropped and the query
            /// methods return empty results.
            /// </summary>
            private static Context _ctx;
            private static string _baseName = "app";

            private static string _dlSubDir = "JuNiLogs";      // Download/<subdir>/...
            private static string _todayStamp = "";            // yyyyMMdd
            private static string _dlTodayDisplayName = "";    // app-YYYYMMdd.log

            // Android 10+ (scoped storage) pending Uri cache
            private static global::Android.Net.Uri _dlTodayUri;

            /// <summary>
            /// Empty or whitespace arguments keep the defaults; for example, base name "ABC" gives
            /// the file "ABC-yyyyMMdd.log" in Download/JuNiLogs.
            /// </summary>
            public static void Init(Context ctx, string downloadSubDir = "JuNiLogs", string fileBaseName = "app")
            {
                if (_inited) return;
                _inited = true;

                _ctx = ctx.ApplicationContext;

                if (!string.IsNullOrWhiteSpace(downloadSubDir)) _dlSubDir = downloadSubDir;
                if (!string.IsNullOrWhiteSpace(fileBaseName)) _baseName = fileBaseName;

                // 초기 날짜 셋업
                _todayStamp = DateTime.Now.ToString("yyyyMMdd");
                // 표시명(일자 포함)
                _dlTodayDisplayName = $"{_baseName}-{_todayStamp}.log";
                _dlTodayUri = null; // Init 시 날짜가 바뀌었을 수 있으니 리셋

                // crash handler
                AndroidEnvironment.UnhandledExceptionRaiser += (s, e) =>
                {
                    try { Error(e.Exception, "[UnhandledException]"); } catch { }
                };

                AppDomain.CurrentDomain.UnhandledException += (s, e) =>
                {
                    try { Error(e.ExceptionObject as Exception ?? new Exception("AppDomain.UnhandledException")); } catch { }
                };

                TaskScheduler.UnobservedTaskException += (s, e) =>
                {
                    try { Error(e.Exception, "[UnobservedTaskException]"); } catch { }
                    e.SetObserved();
                };

                // This first line also locates or creates today's file.
                Info($"Logger initialized. target=Download/{_dlSubDir}");
            }
            public static void Info(string msg) => Write("INFO", msg);
            public static void Warn(string msg) => Write("WARN", msg);
            public static void Error(string msg) => Write("ERROR", msg);

            /// <summary>
            /// Puts the caller's message on its own line above the full exception text, including
            /// its stack trace.
            /// </summary>
            public static void Error(Exception ex, string msg = null)
            {
                Write("ERROR", msg == null ? ex.ToString() : $"{msg}\n{ex}");
            }

            // 로그인 화면 등에서 "현재 로그 파일 위치" 확인용
            public static string GetCurrentLogPath()
            {
                // Before Init there is no location, so an empty string is returned.
                if (_ctx == null) return "";

                // On Android 10 and later the result is only a readable relative location for
                // display, not a path that file APIs can open.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                {
                    return $"Download/{_dlSubDir}/{_dlTodayDisplayName}";
                }

                var downloads = global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryDownloads).AbsolutePath;
                var dir = System.IO.Path.Combine(downloads, _dlSubDir);
                var file = System.IO.Path.Combine(dir, _dlTodayDisplayName);
                return file;
            }

            public static bool CurrentLogExists()
            {
                if (_ctx == null) return false;

                // Queries MediaStore on each call instead of reading the cached Uri, so a file the
                // user deleted is reported as missing.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                {
                    var uri = FindExistingDownloadsItem(_dlTodayDisplayName);
                    return uri != null;
                }

                var file = GetCurrentLogPath();
                return System.IO.File.Exists(file);
            }

            // -----------------------
            // Core write
            // -----------------------

            private static void Write(string level, string text)
            {
                // The console copy is written before the try and outside the lock, so it appears
                // even when the file write fails.
                Console.WriteLine($"Write : level={level} / Text={text}");
                try
                {
                    // The stamp and the line's timestamp come from one reading of the clock, so a
                    // line written just after midnight carries the new date and goes into the new
                    // day's file.
                    var now = DateTime.Now;

                    // 날짜 롤오버(자정 넘어가면 새 파일 생성)
                    var stamp = now.ToString("yyyyMMdd");

                    // 로그 라인
                    var line = $"{now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {text}{System.Environment.NewLine}";

                    // Checking and updating the shared file name inside the lock keeps two threads
                    // from rolling over twice or writing to a half-switched target.
                    lock (_lock)
                    {
                        if (_todayStamp != stamp)
                        {
                            _todayStamp = stamp;

                            _dlTodayDisplayName = $"{_baseName}-{_todayStamp}.log";
                            _dlTodayUri = null; // 날짜 바뀌면 Uri 캐시 리셋
                        }

                        TryWriteDownloads(line);
                    }
                }
                catch (Exception ex)
                {
                    // 로그 실패해도 앱은 진행
                    global::Android.Util.Log.Error("Logger", $"Write failed: {ex}");
                }
            }

            private static void TryWriteDownloads(string line)
            {
                try
                {
                    if (_ctx == null) return;

                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                    {
                        // Android 10+: MediaStore Downloads 로 저장
                        EnsureTodayDownloadsFile_QPlus();
                        // If both find and create failed, the Uri stays null, the line is dropped,
                        // and the next Write tries again.
                        if (_dlTodayUri == null) return;

                        // "wa"로 시도 후 스트림을 못 열면 "w"로 폴백
                        var mode = "wa";
                        // Mode "wa" opens for append; "w" is tried only when that returns no
                        // stream.
                        using (var os = _ctx.ContentResolver.OpenOutputStream(_dlTodayUri, mode)
                                       ?? _ctx.ContentResolver.OpenOutputStream(_dlTodayUri, "w"))
                        {
                            if (os == null) return;
                            var bytes = Encoding.UTF8.GetBytes(line);
                            os.Write(bytes, 0, bytes.Length);
                            os.Flush();
                        }
                    }
                    else
                    {
                        // Android 9 이하: 경로에 직접 파일 생성/쓰기 (권한 없으면 예외)
                        var downloads = global::Android.OS.Environment
                            .GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryDownloads)
                            .AbsolutePath;

                        var dir = System.IO.Path.Combine(downloads, _dlSubDir);
                        // CreateDirectory does nothing when the folder already exists, so it can
                        // run for every line.
                        System.IO.Directory.CreateDirectory(dir);

                        var file = System.IO.Path.Combine(dir, _dlTodayDisplayName);
                        // AppendAllText creates the file on the first line of a day and appends to
                        // it afterwards.
                        System.IO.File.AppendAllText(file, line, Encoding.UTF8);
                    }
                }
                catch (Exception ex)
                {
                    // Failures go only to logcat, so the code that logged never sees an exception
                    // from the logger.
                    global::Android.Util.Log.Error("Logger", $"Downloads log write failed: {ex}");
                }
            }

            // -----------------------
            // Android 10+ Downloads 저장 관련
            // -----------------------

            private static void EnsureTodayDownloadsFile_QPlus()
            {
                if (_ctx == null) return;

                // 캐시된 Uri가 있으면 사용(날짜 바뀌면 Write에서 null로 리셋)
                if (_dlTodayUri != null) return;

                // 기존 Uri 찾기
                _dlTodayUri = FindExistingDownloadsItem(_dlTodayDisplayName);
                if (_dlTodayUri != null) return;

                // Inserting only after the lookup misses means a restart on the same day keeps
                // appending to the existing entry instead of adding another with the same display
                // name.
                _dlTodayUri = CreateDownloadsItem(_dlTodayDisplayName);
            }

            private static global::Android.Net.Uri FindExistingDownloadsItem(string displayName)
            {
                if (_ctx == null) return null;

                var projection = new[]
                {
                    global::Android.Provider.MediaStore.IMediaColumns.Id,
                    global::Android.Provider.MediaStore.IMediaColumns.DisplayName,
                    global::Android.Provider.MediaStore.IMediaColumns.RelativePath
                };

                // MediaStore stores relative_path with a trailing slash, so the query value, e.g.
                // "Download/JuNiLogs/", must include it to match.
                var relPath = System.IO.Path.Combine(global::Android.OS.Environment.DirectoryDownloads, _dlSubDir) + "/";

                using (var cursor = _ctx.ContentResolver.Query(
                           global::Android.Provider.MediaStore.Downloads.ExternalContentUri,
                           projection,
                           "_display_name=? AND relative_path=?",
                           new[] { displayName, relPath },
                           null))
                {
                    // Only the first matching row is used; a missing Id column or a negative id
                    // counts as not found.
                    if (cursor != null && cursor.MoveToFirst())
                    {
                        var idIndex = cursor.GetColumnIndex(global::Android.Provider.MediaStore.IMediaColumns.Id);
                        long id = idIndex >= 0 ? cursor.GetLong(idIndex) : -1;
                        if (id >= 0)
                        {
                            return global::Android.Content.ContentUris.WithAppendedId(
                                global::Android.Provider.MediaStore.Downloads.ExternalContentUri,
                                id);
                        }
                    }
                }

                return null;
            }

            private static global::Android.Net.Uri CreateDownloadsItem(string displayName)
            {
                if (_ctx == null) return null;

                var values = new global::Android.Content.ContentValues();
                values.Put(global::Android.Provider.MediaStore.IMediaColumns.DisplayName, displayName);
                values.Put(global::Android.Provider.MediaStore.IMediaColumns.MimeType, "text/plain");
                // Places the item in the app's folder under the public Downloads collection; the
                // returned Uri is what later writes open.
                values.Put(global::Android.Provider.MediaStore.IMediaColumns.RelativePath,
                    System.IO.Path.Combine(global::Android.OS.Environment.DirectoryDownloads, _dlSubDir));

                try
                {
                    return _ctx.ContentResolver.Insert(
                        global::Android.Provider.MediaStore.Downloads.ExternalContentUri,
                        values);
                }
                catch (Exception ex)
                {
                    global::Android.Util.Log.Error("Logger", $"Create downloads item failed: {ex}");
                    // Returning null instead of throwing lets Write carry on and retry the insert
                    // on the next line.
                    return null;
                }
            }
        }
    }
}
