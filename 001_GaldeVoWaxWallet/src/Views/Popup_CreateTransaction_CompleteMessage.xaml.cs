/*
 * Shows a popup confirming that a transaction action finished. The parameterless constructor shows
 * a generic translated summary and closes the popup when OK is pressed. The view-model constructor
 * binds to the transaction and shows a translated message filled in with its amount and recipient.
 * Tapping the background also pops the popup.
 */
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Popup_CreateTransaction_CompleteMessage : PopupPage
	{
        ITranslator Translator { get; set; }
		private CreateTransactionViewModel ViewModel;

		public Popup_CreateTransaction_CompleteMessage()
		{
            
            InitializeComponent();
			
			Translator = DependencyService.Get<ITranslator>();
			string translation = Translator.Translate("Action_Complete_Summary");
			messageSummary.Text = translation;

			okBtn.Clicked += OkBtn_Clicked;
		}

		private void OkBtn_Clicked(object sender, EventArgs e)
		{
			Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
		}

		public Popup_CreateTransaction_CompleteMessage(CreateTransactionViewModel vm)
		{
			
			InitializeComponent();
			ViewModel = vm;
			BindingContext = ViewModel;

			Translator = DependencyService.Get<ITranslator>();
			string translationFormat = Translator.Translate("Action_Complete_Message");
			// The translated format's placeholder {0} receives AmountText and {1} receives
			// RecipientAccount.
			messageSummary.Text = string.Format(translationFormat, ViewModel.AmountText, ViewModel.RecipientAccount);
		}

		protected override bool OnBackgroundClicked()
		{
			Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
			// The base result is returned only after the pop has been requested.
			return base.OnBackgroundClicked();
		}
	}
}
