// Stand-in for Mono.Android's Android.Content.Res.ColorStateList (no Android here): a color that a view or drawable
// holds; only its default color is kept.
namespace Android.Content.Res
{
    public class ColorStateList
    {
        public ColorStateList(int defaultColor)
        {
            DefaultColor = defaultColor;
        }

        public int DefaultColor { get; }
    }
}
