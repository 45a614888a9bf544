using Android.Content;
using Android.Graphics;
using Android.OS;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using Java.IO;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Dependency(typeof(GaldeVo.WaxWallet.Droid.Helpers.Share))]
namespace GaldeVo.WaxWallet.Droid.Helpers
{
    public class Share : MainActivity, IShare
    {
         /// <summary>
         /// Saves the image as a PNG in the public Downloads folder under the given name, then
         /// opens the system share sheet for that file. Only file, stream and URI image sources can
         /// be loaded; any other kind throws, as does an image that fails to load.
         /// </summary>
         public async Task ShareImage(string name, ImageSource imageSource)
         {
            var intent = new Intent(Intent.ActionSend);
            intent.SetType("image/png");
            IImageSourceHandler ish;
            
            if (imageSource is FileImageSource) {
                ish = new FileImageSourceHandler();
            }
            else if (imageSource is StreamImageSource) {
                ish = new  StreamImagesourceHandler();
            }
            else if (imageSource is UriImageSource) {
                ish = new ImageLoaderSourceHandler();
            }
            else {
                throw new NotImplementedException();
            }
            
             Bitmap bmp = await ish.LoadImageAsync(imageSource, Plugin.CurrentActivity.CrossCurrentActivity.Current.AppContext);
             if (bmp == null)
                 throw new System.IO.IOException("The image could not be loaded.");
             // The name becomes a file inside Downloads, and FileMode.Create overwrites an
             // existing file with that name.
             var sdCardPath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads + Java.IO.File.Separator + name);
             

             using (var stream = new FileStream(sdCardPath.AbsolutePath, FileMode.Create))
             {
                 
                 // PNG is lossless, so the quality value of 100 has no effect.
                 bmp.Compress(Bitmap.CompressFormat.Png, 100, stream);
                 
             }
             await Xamarin.Essentials.Share.RequestAsync(new ShareFileRequest
             {
                 File = new ShareFile(sdCardPath.Path)
             });
        }
    }
}
