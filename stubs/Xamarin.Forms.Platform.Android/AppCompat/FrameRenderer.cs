// Stand-in for Xamarin.Forms.Platform.Android's AppCompat.FrameRenderer (Xamarin.Forms for Android is not served;
// no Android here): the renderer of a Frame is itself the native CardView. Its background is a GradientDrawable with
// the frame's background color and corner radius, kept up to date as they change.
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using AndroidX.CardView.Widget;

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class FrameRenderer : CardView, IVisualElementRenderer
    {
        public FrameRenderer(Context context) : base(context)
        {
        }

        protected CardView Control => this;

        public Frame Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            Element = (Frame)element;
            Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<Frame>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            if (e.NewElement != null)
            {
                Background = new GradientDrawable();
                UpdateBackground();
            }
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Frame.CornerRadiusProperty.PropertyName || e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName)
                UpdateBackground();
        }

        void UpdateBackground()
        {
            var background = (GradientDrawable)Background;
            background.SetColor(Element.BackgroundColor.ToAndroid());
            background.SetCornerRadius(Context.ToPixels(Element.CornerRadius));
        }
    }
}
