// Stand-in for Xamarin.Essentials: Preferences and SecureStorage kept in the device folder, Platform's
// hand-over of the activity, and the Permissions class.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android;
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        const string DefaultFile = "xamarin.essentials";

        static string FilePath(string file) => Path.Combine(Application.Context.DataDir.AbsolutePath, "shared_prefs", file + ".xml");

        static XDocument Load(string file) => File.Exists(FilePath(file)) ? XDocument.Load(FilePath(file)) : new XDocument(new XElement("map"));

        public static string Get(string key, string defaultValue) =>
            (string)Load(DefaultFile).Root.Elements("string").FirstOrDefault(e => (string)e.Attribute("name") == key) ?? defaultValue;

        public static void Set(string key, string value) => Set(DefaultFile, key, value);

        internal static void Set(string file, string key, string value)
        {
            var doc = Load(file);
            doc.Root.Elements("string").Where(e => (string)e.Attribute("name") == key).Remove();
            doc.Root.Add(new XElement("string", new XAttribute("name", key), value));
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath(file)));
            doc.Save(FilePath(file));
        }
    }

    /// <summary>Values stored encrypted with AES, under a key that the device's keystore holds (its
    /// keystore/ folder, standing for Android's keystore, which the app's files never include).</summary>
    public static class SecureStorage
    {
        public static Task SetAsync(string key, string value)
        {
            var keyFile = Path.Combine(AndroidDevice.Current.Folder, "keystore", "xamarin.essentials.key");
            using var aes = Aes.Create();
            if (File.Exists(keyFile)) aes.Key = File.ReadAllBytes(keyFile);
            else
            {
                Directory.CreateDirectory(Path.GetDirectoryName(keyFile));
                File.WriteAllBytes(keyFile, aes.Key);
            }
            var plain = Encoding.UTF8.GetBytes(value);
            var sealedValue = aes.IV.Concat(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length)).ToArray();
            Preferences.Set("xamarin.essentials.secure", key, Convert.ToBase64String(sealedValue));
            return Task.CompletedTask;
        }
    }

    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle) { CurrentActivity = activity; }

        /// <summary>Completes the permission requests made through Essentials; this app makes its
        /// requests through Plugin.Permissions, so none are waiting here.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }

    public static class Permissions { }
}
