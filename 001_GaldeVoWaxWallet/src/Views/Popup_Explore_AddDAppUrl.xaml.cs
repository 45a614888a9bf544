/*
 * Popup for entering a DApp URL: the OK button stays dimmed and disabled until the text reaches
 * five characters, and the popup closes on OK or a background tap.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Popup_Explore_AddDAppUrl : PopupPage
    {
        public Popup_Explore_AddDAppUrl()
        {
            
            InitializeComponent();
            // The button starts off because the field starts short; the text-changed handler keeps
            // opacity and enabled state in step.
            okBtn.Opacity = 0.5;
            okBtn.IsEnabled = false;
        }

        private void dappUrl_TextChanged(object sender, EventArgs e)
        {
            // Example: "a.io" (4 characters) keeps OK off, and "ab.io" (5 characters) turns it on.
            if (dappUrl.Text.Length >= 5)
            {
                okBtn.Opacity = 1.0;
                okBtn.IsEnabled = true;
            }
            else
            {
                okBtn.Opacity = 0.5;
                okBtn.IsEnabled = false;
            }
        }

        private void okBtn_Clicked(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PopAsync();
        }

        protected override bool OnBackgroundClicked()
        {
            PopupNavigation.Instance.PopAsync();
            return base.OnBackgroundClicked();
        }
    }
}
