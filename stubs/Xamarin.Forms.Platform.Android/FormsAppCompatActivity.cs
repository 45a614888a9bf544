// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity (Xamarin.Forms for Android is not served; no
// Android here): the activity that hosts a Forms application. LoadApplication shows the app's pages on the platform
// stand-in and starts the app.
using System;
using Android.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            if (application == null)
                throw new ArgumentNullException(nameof(application));
            Platform.Show(this, application);
            application.SendStart();
        }
    }
}
