// Stand-in for Mono.Android's Android.Widget.TextView and EditText (no Android here): native text views that only
// hold their state (paint, hint and hint color).
using Android.Content;
using Android.Content.Res;
using Android.Graphics;

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Context context) : base(context)
        {
        }

        public Paint Paint { get; } = new Paint();

        public string Hint { get; set; }

        public ColorStateList HintTextColors { get; private set; }

        public void SetHintTextColor(Color color)
        {
            HintTextColors = new ColorStateList(color);
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }
}
