/*
 * Launches the app on fresh Phone instances and checks everything before login: permission prompts
 * per SDK level, the version check against the `0_app_init` row, the error page, the start log
 * file and exiting. Tests that change `0_app_init` restore it in finally, because every later
 * launch reads that row and the tests run one at a time. EndsItself runs the app as a separate
 * process to see whether exiting really ends it. The last test checks setDevMode against a
 * BA_useraccess row and its connection count.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace TelneRex.Tests
{
    /// <summary>The start: permissions, the version check, the error page and the log file.</summary>
    public class StartTests
    {
        [Fact]
        public void Camera_allowed_on_SDK_33_opens_login_with_the_version_from_app_init()
        {
            using var phone = new Phone();
            Assert.IsType<CommonPage.PermissionPage>(phone.Shown);
            // At SDK 33, the default level for Phone, only the camera is requested.
            Assert.Contains("? allow android.permission.CAMERA?", phone.Screen);
            phone.Do("allow");
            Assert.IsType<LoginPage>(phone.Shown);
            Assert.Contains("Label LAppName: TelneRex", phone.Screen);
            Assert.Contains("Label LFileVersion: 1.0.0.0", phone.Screen);
            // INI_Version is expected to hold the app_init row's version, which the upgrade test
            // resets to 1.0.0.
            Assert.StartsWith("1.0", Common_Datas.INI_Version);
        }

        [Fact]
        public void Camera_denied_explains_and_retry_asks_again()
        {
            using var phone = new Phone();
            phone.Do("deny");
            // The denial message starts with the SDK level, and retry requests the camera again.
            Assert.Contains("33: 카메라 권한이 허용되어야 앱을 사용할 수 있습니다. [확인]", phone.Screen);
            phone.Run("answer 확인", "tap 다시 시도");
            Assert.Contains("? allow android.permission.CAMERA?", phone.Screen);
            phone.Do("allow");
            Assert.IsType<LoginPage>(phone.Shown);
        }

        [Fact]
        public void SDK_28_asks_for_storage_before_the_camera_and_writes_the_log_file_directly()
        {
            // The log name is the device id set by Phone plus the current day, inside
            // Download/JuNiLogs of the shared device folder.
            var log = Path.Combine(Phone.Folder, "Download", "JuNiLogs", $"test-device-{DateTime.Now:yyyyMMdd}.log");
            // Start markers are counted, so earlier launches in the same run that share this file
            // do not affect the result.
            int Starts() => File.Exists(log) ? File.ReadAllLines(log).Count(l => l.Contains("=== App Start ===")) : 0;
            var before = Starts();
            using (var phone = new Phone(sdk: 28))
            {
                // At SDK 28 the start line is already written before any permission is granted,
                // and storage read and write are requested before the camera.
                Assert.Equal(before + 1, Starts());
                Assert.Contains("android.permission.READ_EXTERNAL_STORAGE", phone.Screen);
                phone.Do("allow");
                Assert.Contains("android.permission.WRITE_EXTERNAL_STORAGE", phone.Screen);
                phone.Do("allow");
                Assert.Contains("android.permission.CAMERA", phone.Screen);
                phone.Do("allow");
                Assert.IsType<LoginPage>(phone.Shown);
            }
            using (new Phone(sdk: 33))
            {
                Assert.Equal(before + 2, Starts());
                // The SDK 33 launch adds its start line to the same file, and media_store.txt
                // holds the log path on exactly one line, so the file is not registered twice.
                Assert.Single(File.ReadAllLines(Path.Combine(Phone.Folder, "media_store.txt")), log);
            }
        }

        [Fact]
        public void A_newer_version_in_app_init_starts_the_upgrade()
        {
            // A higher version in the row than the app's own makes the start offer the upgrade;
            // finally puts 1.0.0 back.
            Db.Scalar("UPDATE `0_app_init` SET Version = '2.0.0' WHERE AppName = 'TelneRex'");
            try
            {
                using var phone = new Phone();
                phone.Do("allow");
                Assert.Contains("업그레이드를 시작합니다..", phone.Screen);
                phone.Do("answer OK");
                Assert.IsType<CommonPage.AutoUpdateView>(phone.Shown);
            }
            finally
            {
                Db.Scalar("UPDATE `0_app_init` SET Version = '1.0.0' WHERE AppName = 'TelneRex'");
            }
        }

        [Fact]
        public void Without_its_app_init_row_the_app_shows_the_error_page_online_and_logs_it()
        {
            // Renaming the row makes the version lookup find nothing.
            Db.Scalar("UPDATE `0_app_init` SET AppName = 'TelneRex-off' WHERE AppName = 'TelneRex'");
            try
            {
                using var phone = new Phone();
                phone.Do("allow");
                Assert.IsType<ErrorPage>(phone.Shown);
                Assert.Contains("버전 확인에 실패 했습니다.", phone.Screen);
                // The failure is also written to app_log within the last minute, which shows the
                // server itself was reachable.
                Assert.True(Convert.ToBoolean(Db.Scalar("SELECT COUNT(*) > 0 FROM app_log WHERE message = '버전 확인에 실패 했습니다.' AND logged_at > NOW() - INTERVAL 1 MINUTE")));
                // Restoring the row before tapping lets the retry pass the version check and reach
                // login; finally repeats it in case an assertion failed first.
                Db.Scalar("UPDATE `0_app_init` SET AppName = 'TelneRex' WHERE AppName = 'TelneRex-off'");
                phone.Do("tap B_BeforePage");
                Assert.IsType<LoginPage>(phone.Shown);
            }
            finally
            {
                Db.Scalar("UPDATE `0_app_init` SET AppName = 'TelneRex' WHERE AppName = 'TelneRex-off'");
            }
        }

        [Fact]
        public void With_the_server_unreachable_the_error_page_asks_to_connect()
        {
            using var offline = Db.Unreachable();
            using var phone = new Phone();
            phone.Do("allow");
            Assert.IsType<ErrorPage>(phone.Shown);
            Assert.Contains("~ SQL 연결에 실패했습니다.", phone.Screen);
            Assert.Contains("인터넷 연결을 찾을 수 없습니다.", phone.Screen);
            // With the port still swapped, the retry cannot connect either, so the error page
            // stays and asks for a connection.
            phone.Do("tap B_BeforePage");
            Assert.IsType<ErrorPage>(phone.Shown);
            Assert.Contains("~ 인터넷을 연결하고 눌러주세요.", phone.Screen);
        }

        /// <summary>The README's start in a process of its own, fed the commands with its input kept
        /// open: whether the app then ends it.</summary>
        static bool EndsItself(params string[] commands)
        {
            // The start assembly next to the test output runs under dotnet, pointed at the same
            // device folder. Its output is read asynchronously so a full pipe cannot block it.
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "TelneRex.Start.dll"))
                { RedirectStandardInput = true, RedirectStandardOutput = true };
            start.Environment["DEVICE_FOLDER"] = Phone.Folder;
            using var app = Process.Start(start);
            app.BeginOutputReadLine();
            foreach (var command in commands) app.StandardInput.WriteLine(command);
            // Input stays open, so an exit within 30 seconds can only come from the app; otherwise
            // the process is killed and false is returned.
            if (app.WaitForExit(30000)) return true;
            app.Kill();
            return false;
        }

        [Fact]
        public void Exit_ends_the_app_from_the_permission_page_the_login_and_the_menu()
        {
            var user = Db.User("1234");
            // The exit button after a denial, back with confirm at login, and back with confirm on
            // the menu must each end the process.
            Assert.True(EndsItself("deny", "answer 확인", "tap btnExit"));
            Assert.True(EndsItself("allow", "back", "answer 확인"));
            Assert.True(EndsItself("allow", $"type Uid {user}", "type Upw 1234", "tap 로그인", "back", "answer 확인"));
        }

        [Fact]
        public void SetDevMode_reads_the_account_row()
        {
            // RETURNING IDX gives the new row's key, which points setDevMode at that row.
            var idx = Convert.ToInt32(Db.Scalar("INSERT INTO BA_useraccess (IDNUMBER, USERNAME, DBIP, DBPORT, DBID, DBPASS, DBNAME) " +
                                                "VALUES ('7', 'dev', 'db-host', '3307', 'id', 'pw', 'name') RETURNING IDX"));
            App.setDevMode("localhost", "3306", "telnerex", "telnerex", "telnerex", idx);
            Assert.Equal(("dev", "db-host", "3307", "name", idx), (App.Login_User_Info.USERNAME, App.Login_User_Info.DBIP, App.Login_User_Info.DBPORT, App.Login_User_Info.DBNAME, App.Login_User_Info.IDX));

            // An index with no row leaves the user name empty and IDX at 0.
            App.setDevMode("localhost", "3306", "telnerex", "telnerex", "telnerex", -1);
            Assert.Equal(("", 0), (App.Login_User_Info.USERNAME, App.Login_User_Info.IDX));

            long Connections() => Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM information_schema.PROCESSLIST WHERE USER = 'telnerex'"));
            var open = Connections();
            for (int i = 0; i < 3; i++) App.setDevMode("localhost", "3306", "telnerex", "telnerex", "telnerex", idx);
            // Three more calls may add at most one open connection for the telnerex user, so
            // setDevMode must not keep one connection per call.
            Assert.True(Connections() <= open + 1);
        }
    }
}
