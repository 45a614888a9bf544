// Stand-in for ZXing.Net.Mobile's Android scanner (ZXing.Mobile; the package is not served here): the camera. A scan
// decodes the picture the camera sees with the served ZXing.Net; no picture, or none with a code in it, is a
// cancelled scan (null). Device side of the stand-in: MobileBarcodeScanner.DevicePicture (image bytes: PNG, JPEG,
// BMP, ...) or MobileBarcodeScanner.DevicePicturePath (an image file), which the host or a test sets.
using System;
using System.IO;
using System.Threading.Tasks;
using StbImageSharp;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
    }

    public class MobileBarcodeScanner
    {
        public static volatile byte[] DevicePicture;

        public static volatile string DevicePicturePath;

        public static void Initialize(Android.App.Application app)
        {
        }

        public string TopText { get; set; }

        public string BottomText { get; set; }

        public Task<Result> Scan(MobileBarcodeScanningOptions options)
        {
            return Task.Run(() =>
            {
                var path = DevicePicturePath;
                var picture = DevicePicture ?? (path == null ? null : File.ReadAllBytes(path));
                if (picture == null)
                {
                    Console.WriteLine("[camera] no picture: scan cancelled");
                    return null;
                }
                var image = ImageResult.FromMemory(picture, ColorComponents.RedGreenBlueAlpha);
                var result = new BarcodeReaderGeneric().Decode(new RGBLuminanceSource(image.Data, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.RGBA32));
                Console.WriteLine(result == null ? "[camera] no code in the picture: scan cancelled" : $"[camera] scanned: {result.Text}");
                return result;
            });
        }
    }
}
