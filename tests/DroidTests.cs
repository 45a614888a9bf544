/*
 * Checks the app's Android services and renderers inside the test app, which AppFixture.Launch
 * starts at the top of each test. QR scanning decodes a PNG placed in
 * ZXing.Mobile.MobileBarcodeScanner.DevicePicture as the camera picture. Sharing writes an image
 * to the public Downloads folder and records a request in Xamarin.Essentials.Share.DeviceRequests.
 * Renderers are read back through Platform.GetRenderer once their page is pushed. The picture slot
 * and the request list are static, so tests clear the picture and compare request counts taken
 * before acting.
 */
using System.IO;
using System.Linq;
using Android.Graphics.Drawables;
using AndroidX.CardView.Widget;
using BigGustave;
using GaldeVo.WaxWallet.Dependencies;
using GaldeVo.WaxWallet.Droid.Elements;
using GaldeVo.WaxWallet.Elements;
using GaldeVo.WaxWallet.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using AColor = Android.Graphics.Color;

namespace GaldeVo.WaxWallet.Tests
{
    public class DroidTests
    {
        [Fact]
        public void QrScanReturnsTheCodesTextAndTheCancelTextWithoutPicture()
        {
            AppFixture.Launch();
            // Encodes the text as a 200 by 200 QR code in raw pixels, saved as a PNG for the
            // scanner to decode.
            var pixels = new ZXing.BarcodeWriterPixelData { Format = ZXing.BarcodeFormat.QR_CODE, Options = { Width = 200, Height = 200 } }.Write("wax:alice");
            using (var png = new MemoryStream())
            {
                PngBuilder.FromBgra32Pixels(pixels.Pixels, pixels.Width, pixels.Height, true).Save(png);
                ZXing.Mobile.MobileBarcodeScanner.DevicePicture = png.ToArray();
            }
            var scanner = DependencyService.Get<IQrScanningService>();
            // Result blocks until the scan completes.
            Assert.Equal("wax:alice", scanner.ScanAsync().Result);

            // With no picture the scan counts as cancelled, and the service answers with its fixed
            // text.
            ZXing.Mobile.MobileBarcodeScanner.DevicePicture = null;
            Assert.Equal("No Value!", scanner.ScanAsync().Result);
        }

        [Fact]
        public void ShareImageWritesThePngIntoDownloadsAndOpensTheShareSheet()
        {
            AppFixture.Launch();
            DependencyService.Get<IShare>().ShareImage("logowithouttext.png", ImageSource.FromFile("logowithouttext.png")).Wait();

            // ShareImage writes into the public Downloads folder under the given file name.
            var file = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads + "/logowithouttext.png").AbsolutePath;
            var drawable = Png.Open(Path.Combine(System.AppContext.BaseDirectory, "Resources", "drawable", "logowithouttext.png"));
            var written = Png.Open(file);
            // Equal size and an equal top-left pixel tie the written file to the bundled drawable.
            Assert.Equal((drawable.Width, drawable.Height, drawable.GetPixel(0, 0)), (written.Width, written.Height, written.GetPixel(0, 0)));
            // The newest recorded request must share exactly that file.
            var request = Assert.IsType<Xamarin.Essentials.ShareFileRequest>(Xamarin.Essentials.Share.DeviceRequests.Last());
            Assert.Equal(file, request.File.FullPath);
        }

        [Fact]
        public void ShareImageThatFailsToLoadThrowsAndKeepsTheEarlierFile()
        {
            AppFixture.Launch();
            var share = DependencyService.Get<IShare>();
            // A first, good share creates the file and one request; the count is taken before the
            // failing call.
            share.ShareImage("logowithouttext.png", ImageSource.FromFile("logowithouttext.png")).Wait();
            var requests = Xamarin.Essentials.Share.DeviceRequests.Count;

            // ThrowsAny is used because Task.Wait wraps the failure in an AggregateException.
            Assert.ThrowsAny<System.Exception>(() => share.ShareImage("logowithouttext.png", ImageSource.FromFile("missing.png")).Wait());
            // The failed image adds no share request.
            Assert.Equal(requests, Xamarin.Essentials.Share.DeviceRequests.Count);
            // Png.Open throws if the earlier file was removed or damaged.
            Png.Open(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads + "/logowithouttext.png").AbsolutePath);
        }

        [Fact]
        public void RenderersLeaveTheNativeViewsAsTheirCodeSays()
        {
            var app = AppFixture.Launch();
            var label = new GradientLabel { Text = "WAX", TextColor1 = Color.Red, TextColor2 = Color.Blue };
            var editor = new PlaceholderEditor { Placeholder = "memo", PlaceholderColor = Color.Gray };
            var textarea = new Textarea();
            var frame = new PopupFrameRadius { CornerRadius = new CornerRadius(1, 2, 3, 4) };
            var page = new ContentPage { Content = new StackLayout { Children = { label, editor, textarea, frame } } };
            // Pushing the page on the UI thread makes the renderers create their native views.
            app.RunOnUiAsync(() => app.Page.Navigation.PushModalAsync(page)).Wait();
            // The radius changes after display, so the check below shows the renderer following
            // updates.
            app.RunOnUi(() => frame.CornerRadius = new CornerRadius(2, 4, 6, 8));

            // The label's paint carries a linear gradient running from TextColor1 to TextColor2.
            var shader = (Android.Graphics.LinearGradient)((GradientLabelRenderer)Platform.GetRenderer(label)).Control.Paint.GetShader();
            Assert.Equal(((int)Color.Red.ToAndroid(), (int)Color.Blue.ToAndroid()), ((int)shader.Color0, (int)shader.Color1));
            var hint = ((PlacehoderEditorRenderer)Platform.GetRenderer(editor)).Control;
            Assert.Equal(("memo", (int)Color.Gray.ToAndroid()), (hint.Hint, hint.HintTextColors.DefaultColor));
            var background = (GradientDrawable)((TextareaRenderer)Platform.GetRenderer(textarea)).Control.Background;
            // The textarea's native background is a GradientDrawable with a transparent color.
            Assert.Equal((int)AColor.Transparent, background.Color.DefaultColor);
            var corners = (GradientDrawable)((CardView)(PopupFrameRadiusRenderer)Platform.GetRenderer(frame)).Background;
            // From CornerRadius(2, 4, 6, 8) the drawable holds each radius tripled, in its own
            // corner order: 6 and 12 from the first two values, then 24 from the fourth and 18
            // from the third.
            Assert.Equal(new float[] { 6, 6, 12, 12, 24, 24, 18, 18 }, corners.GetCornerRadii());

            app.RunOnUiAsync(() => page.Navigation.PopModalAsync()).Wait();
        }
    }
}
