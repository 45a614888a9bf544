// Stand-in for the Xamd image carousel (the package is not served here): a Xamarin.Forms
// CarouselView that shows each of its Images in an Image.
using System.Collections;
using Xamarin.Forms;

namespace Xamd.ImageCarousel.Forms.Plugin.Abstractions
{
    public class ImageCarousel : CarouselView
    {
        public static readonly BindableProperty ImagesProperty =
            BindableProperty.Create(nameof(Images), typeof(IEnumerable), typeof(ImageCarousel),
                propertyChanged: (bindable, oldValue, newValue) => ((ImageCarousel)bindable).ItemsSource = (IEnumerable)newValue);

        public ImageCarousel()
        {
            ItemTemplate = new DataTemplate(() =>
            {
                var image = new Image();
                image.SetBinding(Image.SourceProperty, ".");
                return image;
            });
        }

        public IEnumerable Images
        {
            get => (IEnumerable)GetValue(ImagesProperty);
            set => SetValue(ImagesProperty, value);
        }
    }
}
