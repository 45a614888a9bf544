// Stand-in for Xam.Plugin's PopupMenu (the package is not served here): ShowPopup opens the menu
// over its anchor with the entries of ItemsSource and raises Shown, so the platform stand-in can
// show it; a tap on an entry (SelectItem) closes the menu and raises OnItemSelected with it.
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Xam.Plugin
{
    public delegate void ItemSelectedHandler(string item);

    public class PopupMenu : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(PopupMenu));

        public static event EventHandler Shown;

        public event ItemSelectedHandler OnItemSelected;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public View Anchor { get; private set; }

        public bool IsShown { get; private set; }

        public void ShowPopup(View anchor)
        {
            Anchor = anchor;
            IsShown = true;
            Shown?.Invoke(this, EventArgs.Empty);
        }

        // A finger's tap on an entry of the open menu.
        public void SelectItem(string item)
        {
            if (!IsShown || ItemsSource == null || !ItemsSource.Cast<object>().Contains(item))
                throw new InvalidOperationException("The menu does not show \"" + item + "\".");
            IsShown = false;
            OnItemSelected?.Invoke(item);
        }
    }
}
