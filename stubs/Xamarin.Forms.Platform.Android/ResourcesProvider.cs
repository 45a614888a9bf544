// Stand-in for Xamarin.Forms.Platform.Android's ResourcesProvider (Xamarin.Forms for Android is not served): the
// system resources every Application reads, the Device.Styles text styles with Android's named sizes.
using Xamarin.Forms;
using Xamarin.Forms.Internals;

[assembly: Dependency(typeof(Xamarin.Forms.Platform.Android.ResourcesProvider))]
namespace Xamarin.Forms.Platform.Android
{
    internal class ResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary
            {
                [Device.Styles.TitleStyleKey] = TextStyle(NamedSize.Title),
                [Device.Styles.SubtitleStyleKey] = TextStyle(NamedSize.Subtitle),
                [Device.Styles.BodyStyleKey] = TextStyle(NamedSize.Body),
                [Device.Styles.CaptionStyleKey] = TextStyle(NamedSize.Caption),
                [Device.Styles.ListItemTextStyleKey] = TextStyle(NamedSize.Default),
                [Device.Styles.ListItemDetailTextStyleKey] = TextStyle(NamedSize.Small),
            };
        }

        static Style TextStyle(NamedSize size)
        {
            // Each style sets only the font size, from Device.GetNamedSize; Xamarin.Forms for
            // Android builds these styles from the theme's text appearance attributes instead.
            return new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) } } };
        }
    }
}
