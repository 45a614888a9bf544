// Stand-in for Mono.Android's Android.Graphics.Bitmap and BitmapFactory (no Android here): an ARGB picture in
// memory. PNG pictures are read and written with the served managed codec BigGustave; the other pictures Android
// decodes (BMP, JPEG, GIF) are read with the served StbImageSharp.
using System.IO;
using BigGustave;
using StbImageSharp;

namespace Android.Graphics
{
    public class Bitmap
    {
        readonly int[] _pixels;

        internal Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
            _pixels = new int[width * height];
        }

        public int Width { get; }

        public int Height { get; }

        public int GetPixel(int x, int y) => _pixels[y * Width + x];

        internal void SetPixel(int x, int y, int color) => _pixels[y * Width + x] = color;

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            // Only PNG exists in this stand-in; PNG is lossless, so quality is not used.
            var builder = PngBuilder.Create(Width, Height, true);
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    var color = new Color(GetPixel(x, y));
                    builder.SetPixel(new Pixel(color.R, color.G, color.B, color.A, false), x, y);
                }
            }
            builder.Save(stream);
            return true;
        }

        public sealed class CompressFormat
        {
            public static readonly CompressFormat Png = new CompressFormat();

            CompressFormat()
            {
            }
        }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeStream(Stream stream)
        {
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            bytes.Position = 0;
            // A PNG starts with 0x89; anything else is another kind of picture.
            if (bytes.ReadByte() != 0x89)
            {
                bytes.Position = 0;
                var image = ImageResult.FromStream(bytes, ColorComponents.RedGreenBlueAlpha);
                var picture = new Bitmap(image.Width, image.Height);
                for (int i = 0; i < image.Width * image.Height; i++)
                    picture.SetPixel(i % image.Width, i / image.Width, new Color(image.Data[4 * i], image.Data[4 * i + 1], image.Data[4 * i + 2], image.Data[4 * i + 3]));
                return picture;
            }
            bytes.Position = 0;
            var png = Png.Open(bytes);
            var bitmap = new Bitmap(png.Width, png.Height);
            for (int y = 0; y < png.Height; y++)
            {
                for (int x = 0; x < png.Width; x++)
                {
                    var pixel = png.GetPixel(x, y);
                    bitmap.SetPixel(x, y, new Color(pixel.R, pixel.G, pixel.B, pixel.A));
                }
            }
            return bitmap;
        }
    }
}
