// Stand-in for Xamarin.Forms.Platform.Android's image source handlers (Xamarin.Forms for Android is not served; no
// Android here): each loads the picture of its kind of ImageSource and decodes it into a Bitmap of the Android
// stand-in. A file name that is no file's path names a drawable of the app, shipped beside it in
// Resources/drawable.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;

namespace Xamarin.Forms.Platform.Android
{
    public interface IImageSourceHandler : IRegisterable
    {
        Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default(CancellationToken));
    }

    public sealed class FileImageSourceHandler : IImageSourceHandler
    {
        public Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default(CancellationToken))
        {
            var file = ((FileImageSource)imagesource).File;
            // A drawable is named without its extension, as Android's resources are.
            var path = File.Exists(file) ? file : Directory.GetFiles(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "drawable"), System.IO.Path.GetFileNameWithoutExtension(file) + ".*").FirstOrDefault();
            if (path == null)
                return Task.FromResult<Bitmap>(null);
            using (var stream = File.OpenRead(path))
                return Task.FromResult(BitmapFactory.DecodeStream(stream));
        }
    }

    public sealed class StreamImagesourceHandler : IImageSourceHandler
    {
        public async Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default(CancellationToken))
        {
            using (var stream = await ((IStreamImageSource)imagesource).GetStreamAsync(cancelationToken))
                return stream == null ? null : BitmapFactory.DecodeStream(stream);
        }
    }

    public sealed class ImageLoaderSourceHandler : IImageSourceHandler
    {
        public async Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default(CancellationToken))
        {
            using (var stream = await ((UriImageSource)imagesource).GetStreamAsync(cancelationToken))
                return stream == null ? null : BitmapFactory.DecodeStream(stream);
        }
    }
}
