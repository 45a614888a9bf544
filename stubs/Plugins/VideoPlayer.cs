// Stand-in for the Octane video player (the package is not served here): a Xamarin.Forms View that
// keeps the source (a string converts to a VideoSource), fill mode, auto-play and controls flag as
// set. Playback is visual only.
using Octane.Xamarin.Forms.VideoPlayer.Constants;
using Xamarin.Forms;

namespace Octane.Xamarin.Forms.VideoPlayer.Constants
{
    public enum FillMode
    {
        Resize,
        ResizeAspect,
        ResizeAspectFill
    }
}

namespace Octane.Xamarin.Forms.VideoPlayer
{
    public class VideoSource
    {
        public string Uri { get; set; }

        public static implicit operator VideoSource(string source)
        {
            return new VideoSource { Uri = source };
        }
    }

    public class VideoPlayer : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(VideoSource), typeof(VideoPlayer));

        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(VideoPlayer));

        public static readonly BindableProperty FillModeProperty =
            BindableProperty.Create(nameof(FillMode), typeof(FillMode), typeof(VideoPlayer));

        public static readonly BindableProperty DisplayControlsProperty =
            BindableProperty.Create(nameof(DisplayControls), typeof(bool), typeof(VideoPlayer));

        public VideoSource Source
        {
            get => (VideoSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        public FillMode FillMode
        {
            get => (FillMode)GetValue(FillModeProperty);
            set => SetValue(FillModeProperty, value);
        }

        public bool DisplayControls
        {
            get => (bool)GetValue(DisplayControlsProperty);
            set => SetValue(DisplayControlsProperty, value);
        }
    }
}
