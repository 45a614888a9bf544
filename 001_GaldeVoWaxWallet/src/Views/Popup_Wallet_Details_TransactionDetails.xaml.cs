/*
 * Builds a popup page that shows one wallet transaction. The constructor decides sender and
 * recipient from the transaction's direction, then packs the image, score, price and four
 * translated label/value rows into a view model and binds the page to it. Layout is set once here:
 * text direction follows the app's RTL flag, and the top margin is scaled from the supplied
 * height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GaldeVo.WaxWallet.Elements;
using GaldeVo.WaxWallet.ViewModels;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Popup_Wallet_Details_TransactionDetails : PopupPage
    {
        private readonly Transaction transaction;
        private ITranslator translator;

        public Popup_Wallet_Details_TransactionDetails(Transaction transaction, double height = 800)
        {
            InitializeComponent();

            // The translator must be resolved first, because both the direction test and every row
            // label below use it.
            translator = DependencyService.Get<ITranslator>();

            FlowDirection = ((App)Application.Current).IsRTL ? Xamarin.Forms.FlowDirection.RightToLeft : Xamarin.Forms.FlowDirection.LeftToRight;
            // With the default height of 800, the top margin is 800 / 1.55 ≈ 516, which pushes the
            // content toward the lower part of the page.
            popupModalStack.Margin = new Xamarin.Forms.Thickness(0, height / 1.55, 0, 0);

            imageFrame.WidthRequest = imageFrame.Height;

            string from = string.Empty;
            string to = string.Empty;

            // The transaction counts as incoming if the score starts with "+" or the price equals
            // the translated word "Buy". Then the current account is the recipient and the
            // transaction address is the sender; otherwise the roles swap. A null score or price
            // makes that test false through ?. and == true.
            if(transaction.Score?.StartsWith("+") == true || transaction.Price?.Equals(translator.Translate("Buy")) == true)
            {
                to = App.CurrentAccount.AccountName;
                from = transaction.Address;
            }

            else
            {
                to = transaction.Address;
                from = App.CurrentAccount.AccountName;
            }

            ViewModel = new WalletDetailTransactionDetailViewModel()
            {
                Image = transaction.Image,
                Score = transaction.Score,
                Price = transaction.Price,
                TransactionDetails = new List<TransactionDetail>()
                {
                    new TransactionDetail()
                    {
                        Name = translator.Translate("To"), 
                        Value = to,
                        Color = "SteelBlue"
                    },
                    new TransactionDetail()
                    {
                        Name = translator.Translate("From"), 
                        Value = from,
                        Color = "SteelBlue"
                    },
                    new TransactionDetail()
                    {
                        Name = translator.Translate("Date"), 
                        Value = transaction.Date,
                        Color = "SteelBlue"
                    },
                    new TransactionDetail()
                    {
                        Name = translator.Translate("Memo"), 
                        Value = transaction.Memo,
                        Color = "SteelBlue"
                    },
                }
            };

            // XAML bindings resolve against this view model, which shows the rows in the fixed
            // order To, From, Date, Memo.
            BindingContext = ViewModel;
            this.transaction = transaction;
        }

        public WalletDetailTransactionDetailViewModel ViewModel { get; set; }
    }
}
