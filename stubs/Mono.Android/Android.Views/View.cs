// Stand-in for Mono.Android's Android.Views.View (no Android here): a native view that only holds its state
// (background, measured size). Nothing is laid out or drawn, so the measured size stays 0.
using System;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public class View
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public Drawable Background { get; set; }

        public int MeasuredWidth { get; }

        [Obsolete("deprecated")]
        public void SetBackgroundDrawable(Drawable background)
        {
            Background = background;
        }

        public void Invalidate()
        {
            // Asks for a redraw; this device stand-in has no screen to draw on.
        }
    }
}
