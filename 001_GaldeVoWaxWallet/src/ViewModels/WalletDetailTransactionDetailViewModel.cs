/*
 * Holds the bindable data for a wallet transaction's detail view: a header made of image, score
 * and price strings, and a list of TransactionDetail rows, each with a name, a value and a color.
 * Every string property setter stores its value and then raises PropertyChanged with that
 * property's name, even when the value is unchanged.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace GaldeVo.WaxWallet.ViewModels
{
  public class TransactionDetail : INotifyPropertyChanged
  {
    private string name;
    private string val;
    private string color;

    public virtual event PropertyChangedEventHandler PropertyChanged;

    public virtual void RaisePropertyChanged(string propName)
    {
      // The handler is copied to a local first, so a subscriber removed between the null check and
      // the call cannot cause a null reference.
      PropertyChangedEventHandler handler = this.PropertyChanged;
      if (handler != null)
      {
        var e = new PropertyChangedEventArgs(propName);
        handler(this, e);
      }
    }

    public string Name { get => name; set { name = value; RaisePropertyChanged("Name"); } }
    public string Value { get => val; set { val = value; RaisePropertyChanged("Value"); } }
    public string Color { get => color; set { color = value; RaisePropertyChanged("Color"); } }
  }

  public class WalletDetailTransactionDetailViewModel : INotifyPropertyChanged
  {
    private string image;
    private string score;
    private string price;

    public virtual event PropertyChangedEventHandler PropertyChanged;

    public virtual void RaisePropertyChanged(string propName)
    {
      var handler = this.PropertyChanged;
      if (handler != null)
      {
        var e = new PropertyChangedEventArgs(propName);
        handler(this, e);
      }
    }

    public string Image { get => image; set { image = value; RaisePropertyChanged("Image"); } }
    public string Score { get => score; set { score = value; RaisePropertyChanged("Score"); } }
    public string Price { get => price; set { price = value; RaisePropertyChanged("Price"); } }

    private List<TransactionDetail> transactionDetails;
    /// <summary>
    /// Unlike the string properties, replacing this list raises no PropertyChanged, and changing
    /// the list's contents notifies nothing because it is a plain List.
    /// </summary>
    public List<TransactionDetail> TransactionDetails { get => transactionDetails; set => transactionDetails = value; }
  }
}
