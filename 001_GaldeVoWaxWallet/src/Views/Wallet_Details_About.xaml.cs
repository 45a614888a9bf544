using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RendaNo.Wallet.EosSdk;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Plugin.Settings;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.Helpers;
using System.Globalization;
using Plugin.Toast;
using EosSharp.Core.Exceptions;
using Newtonsoft.Json;
using GaldeVo.WaxWallet.Extensions;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Wallet_Details_About : ContentView
    {
        ITranslator translator;
        public Wallet_Details_About()
        {
            InitializeComponent();

            translator = DependencyService.Get<ITranslator>();

            detail_desc.Text = "WAX is a blockchain for trading digital assets.";

            // The stats are listed once GetStat's chain call and the price call finish; the view is
            // built without waiting for the network. On any failure the returned Stat is the
            // default one, and its Supply and Max_Supply are shown as they are.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var stat = await GetStat();
                var price = await Task.Run(() => App.CryptoExchange.Convert("WAX", "USD", 1));

                aboutStatsList.ItemsSource = new List<Stats>
                {
                    new Stats { Name = translator.Translate("tokenBalance"), Value = stat.Supply },
                    new Stats { Name = translator.Translate("publicSupply"), Value = stat.Max_Supply },
                    new Stats { Name = translator.Translate("tokenValue"), Value = $"{ price.ToString(CultureInfo.InvariantCulture)} $USD" },
                    new Stats { Name = translator.Translate("tokenIssue"), Value = "Wax token is an issued cryptocurrency on the WAX blockchain and is powered by WAX hash token." },
                    new Stats { Name = translator.Translate("totalHolders"), Value = "TBA" },
                };
            });

            var gestureRecognizer = new TapGestureRecognizer();
            gestureRecognizer.Tapped += (s, e) =>
            {
                // handle the tap
                Xamarin.Forms.Device.OpenUri(new Uri("https://wax.io"));
            };
            detail_link.GestureRecognizers.Add(gestureRecognizer);
        }

        private async Task<Stat> GetStat()
        {
            Stat stat = new Stat();
            // The work runs on a pool thread and is awaited, so the caller's thread is not blocked.
            await Task.Run(async () =>
            {
                try
                {
                  
                    var initialized = await EosClient.InitAsync(App.CurrentAccount.PrivateKey, App.CurrentAPI, App.CurrentChainId);
                    // A failed init only shows a toast. GetStat is still called, and whatever it
                    // throws is caught below.
                    if (!initialized)
                    {
                        CrossToastPopUp.Current.ShowToastMessage(translator.Translate("connectionError"));
                    }

                    stat = await EosClient.GetStat();
                }
                catch (EosSharp.Core.Exceptions.ApiErrorException ex)
                {
                    // The first detail's message is shown, else the error's description.
                    CrossToastPopUp.Current.ShowToastMessage(ex.FirstMessage());
                }
                catch (ApiException ex)
                {

                    // The response body is read for its "name" and "what" fields, else its code and
                    // message.
                    var content = ex.ContentJson();
                    CrossToastPopUp.Current.ShowToastMessage($"Transaction Bailed! message: {content.name ?? content.code}, message: {content.what ?? content.message}");
                }
                catch (Exception ex)
                {
                    CrossToastPopUp.Current.ShowToastMessage(ex.Message);
                }

            });

            // This is still the fresh Stat unless GetStat succeeded.
            return stat;
        }
    }
}
