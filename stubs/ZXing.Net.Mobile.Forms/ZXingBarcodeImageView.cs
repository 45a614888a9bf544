// Stand-in for ZXing.Net.Mobile.Forms' ZXingBarcodeImageView (the package is not served here): an
// Image whose Source is its BarcodeValue encoded by the served ZXing.Net with BarcodeFormat and
// BarcodeOptions, as a 32-bit BMP image in a StreamImageSource.
using System;
using System.IO;
using Xamarin.Forms;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeFormatProperty =
            BindableProperty.Create(nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView), BarcodeFormat.QR_CODE,
                propertyChanged: Regenerate);

        public static readonly BindableProperty BarcodeValueProperty =
            BindableProperty.Create(nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView),
                propertyChanged: Regenerate);

        public static readonly BindableProperty BarcodeOptionsProperty =
            BindableProperty.Create(nameof(BarcodeOptions), typeof(EncodingOptions), typeof(ZXingBarcodeImageView),
                propertyChanged: Regenerate);

        public BarcodeFormat BarcodeFormat
        {
            get => (BarcodeFormat)GetValue(BarcodeFormatProperty);
            set => SetValue(BarcodeFormatProperty, value);
        }

        public string BarcodeValue
        {
            get => (string)GetValue(BarcodeValueProperty);
            set => SetValue(BarcodeValueProperty, value);
        }

        public EncodingOptions BarcodeOptions
        {
            get => (EncodingOptions)GetValue(BarcodeOptionsProperty);
            set => SetValue(BarcodeOptionsProperty, value);
        }

        static void Regenerate(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ZXingBarcodeImageView)bindable;
            if (string.IsNullOrEmpty(view.BarcodeValue))
            {
                view.Source = null;
                return;
            }
            var writer = new BarcodeWriterPixelData { Format = view.BarcodeFormat, Options = view.BarcodeOptions ?? new EncodingOptions() };
            var pixels = writer.Write(view.BarcodeValue);
            var bmp = ToBmp(pixels.Width, pixels.Height, pixels.Pixels);
            // The barcode becomes the Source of the Forms Image itself, so reading Source gives it
            // back; in ZXing.Net.Mobile the Android renderer instead writes the bitmap straight
            // into its native image view.
            view.Source = ImageSource.FromStream(() => new MemoryStream(bmp));
        }

        // A bottom-up 32-bit BMP; ZXing's pixels are BGRA rows, top row first.
        static byte[] ToBmp(int width, int height, byte[] bgra)
        {
            int rowSize = width * 4;
            var bmp = new byte[54 + rowSize * height];
            void Put(int offset, int value) => BitConverter.GetBytes(value).CopyTo(bmp, offset);
            bmp[0] = (byte)'B';
            bmp[1] = (byte)'M';
            Put(2, bmp.Length);
            Put(10, 54);
            Put(14, 40);
            Put(18, width);
            Put(22, height);
            bmp[26] = 1;
            bmp[28] = 32;
            Put(34, rowSize * height);
            for (int y = 0; y < height; y++)
                Buffer.BlockCopy(bgra, y * rowSize, bmp, 54 + (height - 1 - y) * rowSize, rowSize);
            return bmp;
        }
    }
}
