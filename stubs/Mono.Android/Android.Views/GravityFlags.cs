// Stand-in for Mono.Android's Android.Views.GravityFlags (no Android here): how content sits in a view.
using System;

namespace Android.Views
{
    [Flags]
    public enum GravityFlags
    {
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
    }
}
