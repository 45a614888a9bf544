/*
 * Runs one camera QR scan through ZXing.Mobile and hands the decoded text back to shared code
 * through the dependency registration. The scanner is initialised with the application, shown with
 * fixed top and bottom captions, and awaited until it returns.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZXing.Mobile;
using Android.Graphics;
using Android.App;
using GaldeVo.WaxWallet.Dependencies;
using ZXing;
using System.Linq;

[assembly: Xamarin.Forms.Dependency(typeof(GaldeVo.WaxWallet.Droid.Dependencies.QrScanningService))]
namespace GaldeVo.WaxWallet.Droid.Dependencies
{
    /// <summary>
    /// QrScanningService
    /// </summary>
    public class QrScanningService : IQrScanningService
    {
        /// <summary>
        /// Scans this instance.
        /// </summary>
        /// <returns>The task.</returns>
        public async Task<string> ScanAsync()
        {
            try
            {
               
                // Application.Context is cast to Application because ZXing's Initialize takes the
                // Application object.
                var app = (Application)global::Android.App.Application.Context;
                // Initialize runs on every call, so the scanner is always set up before Scan.
                ZXing.Mobile.MobileBarcodeScanner.Initialize(app);

                var options = new MobileBarcodeScanningOptions();

                ZXing.Mobile.MobileBarcodeScanner scanner = new MobileBarcodeScanner();
                scanner.TopText = "QR Code Scan ";
                scanner.BottomText = "Please Wait…..";

                var result = await scanner.Scan(options);
             
                // A null result means no code was read, so control falls through to the fallback
                // string.
                if (result != null)
                    return result.Text;
            }
            catch (Exception)
            {
            }

            // Callers get this literal whenever no text came back, so they must treat it as
            // "nothing scanned".
            return "No Value!";
        }



        /// <summary>
        /// Gets the RGB bytes.
        /// </summary>
        /// <param name="image">Image.</param>
        private static byte[] GetRgbBytes(Bitmap image)
        {
            var lst = new List<byte>();
            for (int i = 0; i < image.Height; i++)
            {
                for (int j = 0; j < image.Width; j++)
                {
                    var pixel = new Android.Graphics.Color(image.GetPixel(j, i));

                    lst.AddRange(new[] { pixel.R, pixel.G, pixel.B });
                }
            }
            return lst.ToArray();
        }
    }
}
