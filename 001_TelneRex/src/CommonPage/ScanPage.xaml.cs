/*
 * Barcode scanning page. On appearing it limits detection to Code128, EAN-13 and QR codes, starts
 * scanning and sets the camera and the zoom slider to 0.5. The first detection stops scanning,
 * stores the first result's display value in Common_Datas.Selected_Barcode and pops the page.
 */
using BarcodeScanner.Mobile;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace TelneRex.CommonPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanPage : ContentPage
    {
        public ScanPage()
        {
            InitializeComponent();
            // The theme color key is built from the selected number: 2 gives "ButColor2". The
            // lookup must find a Color under that key, or the constructor throws.
            var t = "ButColor" + Common_Datas.Selected_Num.ToString();
            Resources["DynamicColor"] = (Color)Xamarin.Forms.Application.Current.Resources[t];
            L_Id.Text = Common_Datas.Uid;
        }

        private void FlashlightButton_Clicked(object sender, EventArgs e)
        {
            Camera.TorchOn = !Camera.TorchOn;
        }

        private void SwitchCameraButton_Clicked(object sender, EventArgs e)
        {
            // Toggles between Back and Front.
            Camera.CameraFacing =
                Camera.CameraFacing == CameraFacing.Back ?
                Camera.CameraFacing = CameraFacing.Front : Camera.CameraFacing = CameraFacing.Back;
        }

        private void CameraView_OnDetected(object sender, OnDetectedEventArg e)
        {
            if (e.BarcodeResults.Count >= 1)
            {
                // Scanning stops first so later frames are not reported while the pop is pending.
                Camera.IsScanning = false;
                Common_Datas.Selected_Barcode = e.BarcodeResults[0].DisplayValue;

                Device.BeginInvokeOnMainThread(async () => await Navigation.PopAsync());
            }
        }

        private void Tapped_BackImg(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            //카메라 지원형식 설정
            Methods.SetSupportBarcodeFormat(BarcodeFormats.Code128 |
                                            BarcodeFormats.Ean13 |
                                            BarcodeFormats.QRCode);

            this.On<iOS>().SetUseSafeArea(true);

            //카메라 Zoom control
            Camera.IsScanning = true;
            // Camera and slider start at the same value, so the slider matches the zoom it then
            // drives.
            Camera.Zoom = 0.5f;
            ZoomSlider.Value = 0.5f;
        }

        private void ZoomSlider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            Camera.Zoom = (float)e.NewValue;
        }
    }
}
