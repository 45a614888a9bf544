// Stand-in for Mono.Android's Android.Graphics.Bitmap and BitmapFactory (no Android here): an ARGB picture in
// memory. Pictures (PNG, BMP, JPEG, GIF) are read with the served StbImageSharp and written as PNG with the served
// managed codec BigGustave.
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
            var image = ImageResult.FromStream(stream, ColorComponents.RedGreenBlueAlpha);
            var picture = new Bitmap(image.Width, image.Height);
            for (int i = 0; i < image.Width * image.Height; i++)
                picture.SetPixel(i % image.Width, i / image.Width, new Color(image.Data[4 * i], image.Data[4 * i + 1], image.Data[4 * i + 2], image.Data[4 * i + 3]));
            return picture;
        }
    }
}
