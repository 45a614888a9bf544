// Stand-in for AndroidX.CardView.Widget.CardView (no Android here): the native view of a Frame; it only holds its
// state.
using Android.Content;

namespace AndroidX.CardView.Widget
{
    public class CardView : Android.Views.View
    {
        public CardView(Context context) : base(context)
        {
        }
    }
}
