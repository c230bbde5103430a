/*
 * Registers bundled fonts under short aliases, keeps login state and screen size in static
 * properties shared app-wide, and opens on the permission page inside a navigation stack.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: ExportFont("FJOldStyle_OTEL(HanBit).ttf", Alias = "FJOldStyle")]
[assembly: ExportFont("BMDOHYEON_TTF.ttf", Alias = "BMDohyeon")]
[assembly: ExportFont("LeferiPoint-WhiteA.ttf", Alias = "LeferiPoint")]
[assembly: ExportFont("NanumGothic.ttf", Alias = "NanumGothic")]
[assembly: ExportFont("NanumGothicBold.ttf", Alias = "NanumGothicBold")]
[assembly: ExportFont("UhBee_HyemiYear.ttf", Alias = "UhBeeHyemiYear")]
namespace TelneRex
{
    public partial class App : Application
    {
        #region "값 설정"
        // 로그인확인
        public static bool IsUserLoggedIn { get; set; }
        // 화면 높이
        public static int ScreenHeight { get; set; }
        // 화면 넓이
        public static int ScreenWidth { get; set; }
        #endregion

        [Obsolete]
        public App()
        {
            // Loads the XAML-declared resources before any page is built.
            InitializeComponent();
            // The NavigationPage wrapper lets later pages be pushed on top with back navigation.
            MainPage = new NavigationPage(new CommonPage.PermissionPage());
        }

        /// <summary>
        /// Start, sleep and resume do nothing, so the static values are never saved and live only
        /// in memory while the process runs.
        /// </summary>
        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
