/*
 * Holds one wallet's display data, with a balance and a price that raise change events for data
 * binding. Setting Balance or Price raises events for the value and for its formatted string,
 * which bound views then read back. RefreshBalance fetches the current account's WAX balance from
 * EosClient on a worker thread and writes it to Balance. On any error it reports the exception and
 * sets Balance to 0. The constructor gets its services from DependencyService.
 */
using Xamarin.Forms;
using System.Linq;
using System.Globalization;
using System.Threading.Tasks;
using RendaNo.Wallet.EosSdk;
using GaldeVo.WaxWallet.Dependencies;
using GaldeVo.WaxWallet.Helpers;
using System.ComponentModel;

namespace GaldeVo.WaxWallet.Models
{
    public class Wallet : System.ComponentModel.INotifyPropertyChanged
    {
        public string Name { get; set; }
        public string Desc { get; set; }
        public string Image { get; set; }
        public bool IsActive { get; set; }

        private double balance;
        private double price;
        public double Balance
        {
            get
            {
                return balance;
            }

            set
            {
                balance = value;
                RaisePropertyChanged(nameof(Wallet.Balance));
                RaisePropertyChanged(nameof(Wallet.BalanceString));
            }
        }

        public double Price
        {
            get
            {
                return price;
            }

            set
            {
                price = value;
                RaisePropertyChanged(nameof(Wallet.Price));
                RaisePropertyChanged(nameof(Wallet.PriceString));
            }
        }

        /// <summary>
        /// F2 rounds to two places, and converting back to double drops trailing zeros, so a
        /// Balance of 12.5 with Name "WAX" shows "12.5 WAX".
        /// </summary>
        public string BalanceString { get { return $"{System.Convert.ToDouble(string.Format("{0:F2}", Balance))} {Name}"; } }
        public string PriceString { get { return $"{System.Convert.ToDouble(string.Format("{0:F2}", Price))}"; } }

        public string BalanceStringFormat { get { return Translator.Translate("balance_hint"); } }

        private ITranslator Translator { get; set; }

        public ICrashLogger CrashLogger { get; set; }


        /// <summary>
        /// Both services must be registered with DependencyService before a Wallet is created,
        /// since Translate and Report are called on them later.
        /// </summary>
        public Wallet()
        {
            Translator = DependencyService.Get<ITranslator>();
            CrashLogger = DependencyService.Get<ICrashLogger>();
        }

        public async Task RefreshBalance()
        {
            await Task.Run(async () => {

                try
                {
                    var eosResult = await EosClient.GetBalanceV2(App.CurrentAccount.AccountName, "eosio.token", "WAX");

                    // Only digits and dots are kept, so "45.1234 WAX" parses to 45.1234, unrounded
                    // unlike BalanceHelper.FromString; Balance is set on the worker thread, so
                    // change events fire there.
                    double amount = double.Parse(new string(eosResult.Where(c => char.IsDigit(c) || c == '.').ToArray()),
                           NumberStyles.Currency, CultureInfo.InvariantCulture);
                    Balance = amount;
                }
                catch (System.Exception e)
                {
                    CrashLogger.Report(e);
                    Balance = 0;
                }
            });
        }

        
        public virtual event PropertyChangedEventHandler PropertyChanged;

        public virtual void RaisePropertyChanged(string propName)
        {
            // Copying the handler to a local keeps the null check and the call on the same
            // delegate even if a subscriber detaches in between.
            var changed = PropertyChanged;
            if (changed != null)
            {
                changed(this, new PropertyChangedEventArgs(propName));
            }
        }
    }
}
