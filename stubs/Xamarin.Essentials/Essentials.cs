// Stand-in for Xamarin.Essentials: Preferences kept in the device folder, Platform's hand-over of
// the activity, and the Permissions class.
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static string FilePath => Path.Combine(Application.Context.DataDir.AbsolutePath, "shared_prefs", "xamarin.essentials.xml");

        static XDocument Load() => File.Exists(FilePath) ? XDocument.Load(FilePath) : new XDocument(new XElement("map"));

        public static string Get(string key, string defaultValue) =>
            (string)Load().Root.Elements("string").FirstOrDefault(e => (string)e.Attribute("name") == key) ?? defaultValue;

        public static void Set(string key, string value)
        {
            var doc = Load();
            doc.Root.Elements("string").Where(e => (string)e.Attribute("name") == key).Remove();
            doc.Root.Add(new XElement("string", new XAttribute("name", key), value));
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            doc.Save(FilePath);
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
