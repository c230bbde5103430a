/*
 * Keeps the app from going further until the needed runtime permissions are granted. When the page
 * appears it runs a check, and on success it replaces the main page with a navigation page rooted
 * at the login page. Android at SDK 33 or above needs only the camera, lower Android needs storage
 * and then camera, and other platforms pass at once. Each permission is checked, requested if
 * missing, then polled for a short time. On refusal or an exception the spinner stops and the
 * retry and exit buttons appear, and the _isChecking flag keeps two checks from running at once.
 */
using TelneRex.Services;
using Plugin.Permissions.Abstractions;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelneRex.CommonPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PermissionPage : ContentPage
    {
        /// <summary>
        /// Stays true for a whole check and is cleared in finally, so a reappearance or a retry tap
        /// while a permission dialog is open is ignored.
        /// </summary>
        private bool _isChecking;

        public PermissionPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (_isChecking)
                return;

            await StartPermissionCheckAsync();
        }

        private async Task StartPermissionCheckAsync()
        {
            _isChecking = true;

            loadingIndicator.IsVisible = true;
            loadingIndicator.IsRunning = true;
            btnRetry.IsVisible = false;
            btnExit.IsVisible = false;
            lblMessage.Text = "권한 확인 중입니다.";

            try
            {
                int SDK = 0;
                bool permissionGranted = false;

                SDK = DependencyService.Get<IDeviceInfo>()?.GetAndroidSdkVersion() ?? 0;

                if (Device.RuntimePlatform != Device.Android)
                {
                    permissionGranted = true;
                }
                else
                {
                    // If no IDeviceInfo service is registered this gives 0, which sends Android
                    // down the legacy path that asks for both storage and camera.
                    SDK = DependencyService.Get<IDeviceInfo>()?.GetAndroidSdkVersion() ?? 0;

                    if (SDK >= 33)
                    {
                        permissionGranted = await CheckPermissionsAndroid13PlusAsync();
                    }
                    else
                    {
                        permissionGranted = await CheckPermissionsLegacyAsync();
                    }
                }

                if (permissionGranted)
                {
                    // Replacing MainPage drops this page, and the return skips the failure UI
                    // below.
                    Application.Current.MainPage = new NavigationPage(new LoginPage());
                    return;
                }

                loadingIndicator.IsRunning = false;
                loadingIndicator.IsVisible = false;

                // The message follows the path that ran: SDK 34 names only the camera, while SDK
                // 30 or a missing value of 0 names camera and storage.
                if (SDK >= 33)
                    lblMessage.Text = $"{SDK}: 카메라 권한이 허용되어야 앱을 사용할 수 있습니다.";
                else
                    lblMessage.Text = $"{SDK}: 카메라와 저장소 권한이 모두 허용되어야 앱을 사용할 수 있습니다.";

                btnRetry.IsVisible = true;
                btnExit.IsVisible = true;

                await DisplayAlert("권한 필요", lblMessage.Text, "확인");
            }
            catch (Exception ex)
            {
                loadingIndicator.IsRunning = false;
                loadingIndicator.IsVisible = false;
                lblMessage.Text = "권한 확인 중 오류가 발생했습니다.";
                btnRetry.IsVisible = true;
                btnExit.IsVisible = true;

                // Shows the full exception text, stack trace included, to the user.
                await DisplayAlert("오류", ex.ToString(), "확인");
            }
            finally
            {
                _isChecking = false;
            }
        }

        private async Task<bool> CheckPermissionsLegacyAsync()
        {
            // Storage is asked first, and a refusal returns false before the camera is ever
            // requested.
            bool storageGranted = await EnsurePermissionGrantedAsync(Permission.Storage);
            if (!storageGranted)
                return false;

            await Task.Delay(300);

            bool cameraGranted = await EnsurePermissionGrantedAsync(Permission.Camera);
            if (!cameraGranted)
                return false;

            return true;
        }

        private async Task<bool> CheckPermissionsAndroid13PlusAsync()
        {
            bool cameraGranted = await EnsurePermissionGrantedAsync(Permission.Camera);
            if (!cameraGranted)
                return false;

            return true;
        }

        private async Task<bool> EnsurePermissionGrantedAsync(Permission permission)
        {
            // An already granted permission returns here without showing any request dialog.
            var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(permission);

            if (status == PermissionStatus.Granted)
                return true;

            var requestResult = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(permission);

            // The request result may be null or lack this key; the earlier status is then kept and
            // the polling below checks again.
            if (requestResult != null && requestResult.ContainsKey(permission))
            {
                status = requestResult[permission];
            }

            status = await WaitPermissionResultAsync(permission, status);

            return status == PermissionStatus.Granted;
        }

        private async Task<PermissionStatus> WaitPermissionResultAsync(Permission permission, PermissionStatus currentStatus)
        {
            if (currentStatus == PermissionStatus.Granted)
                return currentStatus;

            // Checks up to 10 times, 200 ms apart, for about 2 seconds. It stops early on Granted
            // or Denied, so a status still not settled after the last check is returned as it is
            // and counts as not granted.
            for (int i = 0; i < 10; i++)
            {
                await Task.Delay(200);

                currentStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(permission);

                if (currentStatus == PermissionStatus.Granted)
                    return currentStatus;

                if (currentStatus == PermissionStatus.Denied)
                    return currentStatus;
            }

            return currentStatus;
        }

        private async void BtnRetry_Clicked(object sender, EventArgs e)
        {
            // Same guard as in OnAppearing, so repeated taps during a check start nothing new.
            if (_isChecking)
                return;

            await StartPermissionCheckAsync();
        }

        private void BtnExit_Clicked(object sender, EventArgs e)
        {
            Process.GetCurrentProcess().Kill();
        }
    }
}
