/*
 * Drives a wallet details page that has two tabs and a back action. The constructor wires three
 * commands to private actions and at once runs the transaction-list command. Each tab action
 * changes ActiveTab only when the value differs, then awaits the page's SetActiveTab. The back
 * action pops the modal page.
 */
using System;
using System.Windows.Input;

using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.Views;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.ViewModels
{
  public class WalletDetailsViewModel : ViewModels.Core.BaseViewModel
  {
    private string accountName;
    private Models.Wallet wallet;
    private ActiveTabType activeTab;
    private ICommand backCommand;
    private ICommand transactionListCommand;
    private ICommand aboutCommand;

    private Wallet_Details castedPage;

    /// <summary>
    /// Numbering starts at 1, so the field's default value 0 matches neither tab, and About is 2.
    /// </summary>
    public enum ActiveTabType
    {
      TransactionList = 1,
      About,
    }

    public string AccountName { get => accountName; set => accountName = value; }
    public Models.Wallet Wallet { get => wallet; set => wallet = value; }
    public ActiveTabType ActiveTab { get => activeTab; set => activeTab = value; }
    public ICommand BackCommand { get => backCommand; set => backCommand = value; }
    public ICommand TransactionListCommand { get => transactionListCommand; set => transactionListCommand = value; }
    public ICommand AboutCommand { get => aboutCommand; set => aboutCommand = value; }
    public Wallet_Details CastedPage { get => castedPage; set => castedPage = value; }

    public WalletDetailsViewModel(Wallet_Details page) : base(page)
    {

      CastedPage = page;
      this.BackCommand = new Command(() => BackAction());
      this.TransactionListCommand = new Command(() => TransactionListAction());
      this.AboutCommand = new Command(() => AboutAction());

      // ActiveTab is still 0 here, so TransactionListAction sees a difference, sets
      // TransactionList and asks the page to show that tab.
      this.TransactionListCommand.Execute(null);

    }

    private async void AboutAction()
    {
      if (this.ActiveTab != ActiveTabType.About)
      {
        // ActiveTab is set before the await, so a second tap that arrives while the page is
        // switching finds About already set and does nothing.
        this.ActiveTab = ActiveTabType.About;

        await CastedPage.SetActiveTab(this.ActiveTab);
      }
    }

    private async void TransactionListAction()
    {
      if (this.ActiveTab != ActiveTabType.TransactionList)
      {
        this.ActiveTab = ActiveTabType.TransactionList;
        await CastedPage.SetActiveTab(this.ActiveTab);
      }
    }

    private void BackAction()
    {
      // This only changes the field; the page is not asked to switch tabs.
      this.ActiveTab = ActiveTabType.About;

      Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
    }
  }
}
