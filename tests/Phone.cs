using System;
using System.IO;
using Android;
using MySqlConnector;
using TelneRex.Droid;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelneRex.Tests
{
    /// <summary>The app started from its launcher activity on the device stand-in, driven through the screen.</summary>
    public sealed class Phone : IDisposable
    {
        /// <summary>One device folder for the run, as a phone keeps its storage between launches.</summary>
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "telnerex-device-" + Environment.ProcessId);
        public readonly AndroidDevice Device;
        public string Screen { get; private set; }

        /// <summary>The version check also needs a store name to list.</summary>
        static Phone() => Db.Scalar("INSERT IGNORE INTO stores VALUES ('test-store')");

        public Phone(int sdk = 33)
        {
            Device = new AndroidDevice(Folder) { SdkInt = sdk, Serial = "unknown", AndroidId = "test-device" };
            Device.Launch(typeof(MainActivity).Assembly);
            Screen = Xamarin.Forms.Platform.Android.Screen.Current.Show();
        }

        public Page Shown => Xamarin.Forms.Platform.Android.Screen.Current.Shown;

        public string Do(string command) => Screen = Xamarin.Forms.Platform.Android.Screen.Current.Do(command);

        public Phone Run(params string[] commands)
        {
            foreach (var command in commands) Do(command);
            return this;
        }

        /// <summary>Launched, camera allowed and logged in as a new user whose password is set.</summary>
        public static Phone LoggedIn(out string user)
        {
            user = Db.User("1234");
            var phone = new Phone().Run("allow", "type Uid " + user, "type Upw 1234", "tap 로그인");
            Assert.IsType<MainPage>(phone.Shown);
            return phone;
        }

        public void Dispose() => Device.Dispose();
    }

    /// <summary>Rows made by the tests themselves, each with names of its own.</summary>
    public static class Db
    {
        static string Setting(string key, string fallback) => Environment.GetEnvironmentVariable(key) ?? fallback;
        static readonly string Connection = $"server={Setting("DBIP", "localhost")};port={Setting("DBPort", "3306")};uid={Setting("DBID", "telnerex")};" +
                                            $"pwd={Setting("DBPassword", "telnerex")};database={Setting("DBName", "telnerex")};charset=utf8mb4";

        /// <summary>Until disposed, the app's settings point at a port where no server answers.</summary>
        public static IDisposable Unreachable() => new PortSwap();

        sealed class PortSwap : IDisposable
        {
            static readonly System.Reflection.FieldInfo Port = typeof(Common_Datas).GetField("DBPort", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            readonly object saved = Port.GetValue(null);
            public PortSwap() => Port.SetValue(null, "1");
            public void Dispose() => Port.SetValue(null, saved);
        }

        public static string NewId(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

        public static object Scalar(string sql, params object[] values)
        {
            using var connection = new MySqlConnection(Connection);
            connection.Open();
            using var command = new MySqlCommand(sql, connection);
            for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
            return command.ExecuteScalar();
        }

        public static string User(string pw, bool mustChange = false)
        {
            var user = NewId("u");
            Scalar("INSERT INTO users VALUES (@p0, '010-1234-5678', @p1, @p2, 'pick', '물류', 'A')", user, pw, mustChange ? "TRUE" : "FALSE");
            return user;
        }

        public static void Product(string code, string brand, string category, string name, int mainQ, int onlineQ = 0, string barcode = null)
        {
            Scalar("INSERT INTO products VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, 'maker', @p7, @p8, @p9, 'R1', 1)",
                code, brand, category, name, barcode ?? code + "-bc", "S-" + code, "SH-" + code, mainQ, onlineQ, "L-" + code);
        }

        /// <summary>An order of the given status with one item for each product, two of each ordered.</summary>
        public static string Order(string status, params string[] prodcodes)
        {
            var code = NewId("o");
            Scalar("INSERT INTO orders (code, store, reference, orderdate, orderer, strgb) VALUES (@p0, @p1, 'ref', CURDATE(), 'lee', @p2)", code, "store-" + code, status);
            foreach (var prodcode in prodcodes)
                Scalar("INSERT INTO order_items (order_code, prodcode, ordered, strgb) VALUES (@p0, @p1, 2, @p2)", code, prodcode, status);
            return code;
        }
    }
}
