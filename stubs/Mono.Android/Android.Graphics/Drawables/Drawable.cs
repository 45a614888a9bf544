// Stand-in for Mono.Android's Android.Graphics.Drawables.Drawable and GradientDrawable (no Android here): a view's
// background. The gradient drawable holds its color and corner radii; nothing is drawn.
using Android.Content.Res;

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
    }

    public class GradientDrawable : Drawable
    {
        float[] _cornerRadii;

        public ColorStateList Color { get; private set; }

        public float CornerRadius { get; private set; }

        public void SetColor(int argb)
        {
            Color = new ColorStateList(argb);
        }

        public void SetCornerRadius(float radius)
        {
            CornerRadius = radius;
            _cornerRadii = null;
        }

        public void SetCornerRadii(float[] radii)
        {
            _cornerRadii = (float[])radii?.Clone();
        }

        public float[] GetCornerRadii() => (float[])_cornerRadii?.Clone();
    }
}
