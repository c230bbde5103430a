// Stand-in for BarcodeScanner.Mobile.XamarinForms: a camera view that reports the barcodes put in
// front of it (the screen's scan command) while it is scanning.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace BarcodeScanner.Mobile
{
    [Flags]
    public enum BarcodeFormats { Code128 = 1, Code39 = 2, Ean13 = 32, QRCode = 256 }

    public enum CameraFacing { Back, Front }

    public class BarcodeResult
    {
        public string DisplayValue { get; set; }
    }

    public class OnDetectedEventArg : EventArgs
    {
        public List<BarcodeResult> BarcodeResults { get; set; }
    }

    public static class Methods
    {
        public static BarcodeFormats SupportedFormats { get; private set; } = BarcodeFormats.Code128 | BarcodeFormats.Ean13 | BarcodeFormats.QRCode;

        public static void SetSupportBarcodeFormat(BarcodeFormats formats) { SupportedFormats = formats; }
    }

    public class CameraView : View
    {
        public event EventHandler<OnDetectedEventArg> OnDetected;
        public bool TorchOn { get; set; }
        public bool VibrationOnDetected { get; set; }
        public int ScanInterval { get; set; }
        public bool IsScanning { get; set; } = true;
        public float Zoom { get; set; }
        public CameraFacing CameraFacing { get; set; }

        /// <summary>A barcode in front of the camera; it is reported only while scanning.</summary>
        public void Detect(string value)
        {
            if (!IsScanning) return;
            OnDetected?.Invoke(this, new OnDetectedEventArg { BarcodeResults = new List<BarcodeResult> { new BarcodeResult { DisplayValue = value } } });
        }
    }
}

namespace BarcodeScanner.Mobile.Droid
{
    public static class RendererInitializer
    {
        /// <summary>Android registers the camera renderer here; the screen stand-in reads CameraView itself.</summary>
        public static void Init() { }
    }
}
