using System;
using GaldeVo.WaxWallet.Elements;
using GaldeVo.WaxWallet.Enums;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImportAccount : ContentPage
    {
        ImportAccountViewModel ViewModel { get; set; }

        ITranslator Translator { get; set; }

        public ImportAccount(AccountOption accountOption, string pin, ImportType importType = ImportType.New)
        {
            InitializeComponent();

            ViewModel = new ImportAccountViewModel(this, accountOption, pin, null, importType);

            BindingContext = ViewModel;
        }

        protected override bool OnBackButtonPressed()
        {
            // If there are fewer than two pages on the stack, the indexer throws and the empty
            // catch swallows it, so nothing is popped.
            try
            {
                for (int i = 1; i < 2; i++)
                {
                    // Removes the page just below this one, so the pop that follows lands two
                    // pages back. The loop runs exactly once, for i = 1.
                    Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                }

                Navigation.PopAsync();
                // Returning true marks the press as handled, so the platform pops nothing more.
                return true;
            }
            catch (Exception)
            {

            }
            // Only when nothing was popped does the back press go on to the default handling.
            return false;
        }
    }
}
