// Stand-in for Rg.Plugins.Popup's PopupPage (the package is not served here): a ContentPage that
// PopupNavigation shows over the current page. A tap outside its content reaches SendBackgroundClick,
// the back button reaches OnBackButtonPressed; both close it as the app's overrides expect.
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public ScaleAnimation Animation { get; set; }

        // A tap on the background: the page closes when OnBackgroundClicked returns true. The app's
        // overrides pop it themselves first; removing this page (not the top) keeps that one close.
        public void SendBackgroundClick()
        {
            if (OnBackgroundClicked())
                PopupNavigation.Instance.RemovePageAsync(this);
        }

        protected virtual bool OnBackgroundClicked()
        {
            return true;
        }

        protected override bool OnBackButtonPressed()
        {
            PopupNavigation.Instance.RemovePageAsync(this);
            return true;
        }
    }
}
