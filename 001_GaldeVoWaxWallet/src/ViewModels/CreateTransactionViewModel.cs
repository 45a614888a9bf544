/*
 * Drives a WAX token transfer across several modal pages and a popup, with this single view model
 * shared by each of them. The recipient step checks the account on chain through EosClient.Init
 * and EosClient.GetAccount before it opens the amount page. Keypad commands build text for either
 * the amount or its USD price, and each key converts one into the other through
 * App.CryptoExchange. The amount step checks both values against TokenAmount and TokenPrice before
 * it opens the confirm page. The confirm step formats the quantity, sends the transfer and shows a
 * completion popup whose command closes the whole flow. IsBusy is raised during each chain call,
 * and IsBusyChanged re-evaluates the two RelayCommands so they stay disabled meanwhile.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading.Tasks;
using GaldeVo.WaxWallet.Extensions;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Views;
using Rg.Plugins.Popup.Services;
using RendaNo.Wallet.EosSdk;
using Xamarin.Forms;
using GalaSoft.MvvmLight.Command;
using GaldeVo.WaxWallet.ViewModels.Core;
using EosSharp.Core.Exceptions;


namespace GaldeVo.WaxWallet.ViewModels
{
    /// <summary>
    /// The pages it pushes each take this instance, so values entered on one page are read by the
    /// next.
    /// </summary>
    public class CreateTransactionViewModel : BaseViewModel
    {
        #region Fields

        private string _headTitle;
        private string _recipientAccount;
        /// <summary>
        /// The parsed value of _amountText, or in price mode the amount worked out from the price.
        /// </summary>
        private double _amount;
        /// <summary>
        /// The digit string typed on the keypad. It starts as "0", and a "0" is replaced by the
        /// next digit rather than appended to.
        /// </summary>
        private string _amountText;
        private string _amountTextDisplayed;
        private string _priceTextDisplayed;
        private double _price;
        private string _priceText;
        /// <summary>
        /// Picks the field that the keypad and ClearAction edit. It starts true, so the keypad
        /// edits the amount first.
        /// </summary>
        private bool _currentValueToEnterIsAmount;
        private string _memo;

        #endregion



        #region Properties




        public string HeadTitle
        {
            get => _headTitle;
            set
            {
                _headTitle = value;
                RaisePropertyChanged(nameof(HeadTitle));
            }
        }

        public string RecipientAccount
        {
            get => _recipientAccount;
            set
            {
                _recipientAccount = value;
                RaisePropertyChanged(nameof(RecipientAccount));

                // The recipient command is re-evaluated on every keystroke so that the length rule
                // in CanEnterReceipientAccount enables or disables it.
                EnterRecipientAccountCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Read from App.CurrentAccount on each access. No change notification is raised for it.
        /// </summary>
        public string UserAccount
        {
            get => App.CurrentAccount.AccountName;
        }


        public double Amount
        {
            get => _amount;
            set
            {
                // Setters of this kind raise a notification only when the value differs, so
                // setting 0 over 0 raises nothing.
                if (_amount != value)
                {
                    _amount = value;
                    RaisePropertyChanged(nameof(Amount));
                }
            }
        }

        public string AmountText
        {
            get => _amountText;
            set
            {
                if (_amountText != value)
                {
                    _amountText = value;
                    RaisePropertyChanged(nameof(AmountText));
                }
            }
        }

        public string AmountTextDisplayed
        {
            get => _amountTextDisplayed;
            set
            {
                if (_amountTextDisplayed != value)
                {
                    _amountTextDisplayed = value;
                    RaisePropertyChanged(nameof(AmountTextDisplayed));
                }
            }
        }

        public string PriceTextDisplayed
        {
            get => _priceTextDisplayed;
            set
            {
                if (_priceTextDisplayed != value)
                {
                    _priceTextDisplayed = value;
                    RaisePropertyChanged(nameof(PriceTextDisplayed));
                }
            }
        }


        public double Price
        {
            get => _price;
            set
            {
                if (_price != value)
                {
                    _price = value;
                    RaisePropertyChanged(nameof(Price));
                }
            }
        }

        public string PriceText
        {
            get => _priceText;
            set
            {
                if (_priceText != value)
                {
                    _priceText = value;
                    RaisePropertyChanged(nameof(PriceText));
                }
            }
        }


        /// <summary>
        /// Unlike most setters here, this one raises a notification even when the value is
        /// unchanged.
        /// </summary>
        public bool CurrentValueToEnterIsAmount
        {
            get => _currentValueToEnterIsAmount;
            set
            {
                _currentValueToEnterIsAmount = value;
                RaisePropertyChanged(nameof(CurrentValueToEnterIsAmount));
            }
        }
        public string Memo
        {
            get => _memo;
            set
            {
                _memo = value;
                RaisePropertyChanged(nameof(Memo));
            }
        }

        public System.Windows.Input.ICommand SendCommand { get; set; }
        public System.Windows.Input.ICommand BackCommand { get; set; }
        public System.Windows.Input.ICommand EnterAmountCommand { get; set; }
        /// <summary>
        /// This is typed as RelayCommand, not ICommand, so that RaiseCanExecuteChanged can be
        /// called on it from the RecipientAccount setter and IsBusyChanged.
        /// </summary>
        public RelayCommand EnterRecipientAccountCommand { get; set; }
        public RelayCommand ConfirmCommand { get; set; }
        public System.Windows.Input.ICommand OkConfirmCommand { get; set; }

        public System.Windows.Input.ICommand SwitchCommand { get; set; }


        public System.Windows.Input.ICommand Number1Command { get; set; }
        public System.Windows.Input.ICommand Number2Command { get; set; }
        public System.Windows.Input.ICommand Number3Command { get; set; }
        public System.Windows.Input.ICommand Number4Command { get; set; }
        public System.Windows.Input.ICommand Number5Command { get; set; }
        public System.Windows.Input.ICommand Number6Command { get; set; }
        public System.Windows.Input.ICommand Number7Command { get; set; }
        public System.Windows.Input.ICommand Number8Command { get; set; }
        public System.Windows.Input.ICommand Number9Command { get; set; }
        public System.Windows.Input.ICommand DotCommand { get; set; }
        public System.Windows.Input.ICommand Number0Command { get; set; }
        public System.Windows.Input.ICommand ClearCommand { get; set; }


        private string _tokenName;

        /// <summary>
        /// Setting the name rebuilds both display strings from Amount and Price, not from the typed
        /// text, with the default ToString, which follows the current culture.
        /// </summary>
        public string TokenName
        {
            get => _tokenName;
            set
            {
                _tokenName = value;
                RaisePropertyChanged(nameof(TokenName));

                AmountTextDisplayed = Amount.ToString() + "." + _tokenName;
                PriceTextDisplayed = "$" + Price.ToString();
            }
        }

        private double _tokenAmount;

        /// <summary>
        /// The upper limit for Amount that EnterAmountAction checks.
        /// </summary>
        public double TokenAmount
        {
            get => _tokenAmount;
            set
            {
                _tokenAmount = value;
                RaisePropertyChanged(nameof(TokenAmount));
            }
        }

        private double _tokenPrice;

        /// <summary>
        /// The upper limit for Price that EnterAmountAction checks.
        /// </summary>
        public double TokenPrice
        {
            get => _tokenPrice;
            set
            {
                _tokenPrice = value;
                RaisePropertyChanged(nameof(TokenPrice));
            }
        }

        private string _tokenImage;

        public string TokenImage
        {
            get => _tokenImage;
            set
            {
                _tokenImage = value;
                RaisePropertyChanged(nameof(TokenImage));
            }
        }

        private ITranslator _translator;
        public ITranslator Translator
        {
            get => _translator;
            set => _translator = value;
        }
        #endregion
        #region Constructors
        /// <summary>
        /// The texts and mode are written to the backing fields, so they raise no notifications.
        /// Amount = 0 and Price = 0 also raise none, because both fields are already 0.
        /// </summary>
        [SuppressMessage("ReSharper", "SuspiciousTypeConversion.Global")]
        public CreateTransactionViewModel(Page page)
            : base(page)
        {
            _amountText = "0";
            _priceText = "0";
            _currentValueToEnterIsAmount = true;
            BackCommand = new Command(async () => await BackAction());

            EnterAmountCommand = new Command(async () => await EnterAmountAction());

            // Its can-execute is CanEnterReceipientAccount, so the command stays disabled until
            // the name has a valid length.
            EnterRecipientAccountCommand = new RelayCommand(async () => await EnterRecipientAccountAction(), CanEnterReceipientAccount);

            // Disabled while IsBusy is true. IsBusyChanged re-evaluates it.
            ConfirmCommand = new RelayCommand(async () => await ConfirmAction(), () => !IsBusy);

            OkConfirmCommand = new Command(async () => await OkConfirmAction());

            SwitchCommand = new Command(() => SwitchAction());

            ClearCommand = new Command(ClearAction);

            Number1Command = new Command(async () => await NumberAction("1"));
            Number2Command = new Command(async () => await NumberAction("2"));
            Number3Command = new Command(async () => await NumberAction("3"));
            Number4Command = new Command(async () => await NumberAction("4"));
            Number5Command = new Command(async () => await NumberAction("5"));
            Number6Command = new Command(async () => await NumberAction("6"));
            Number7Command = new Command(async () => await NumberAction("7"));
            Number8Command = new Command(async () => await NumberAction("8"));
            Number9Command = new Command(async () => await NumberAction("9"));
            DotCommand = new Command(async () => await NumberAction("."));
            Number0Command = new Command(async () => await NumberAction("0"));

            Amount = 0;
            Price = 0;

            // TokenName is still null here, so the display reads "0." and the price reads "$0"
            // until TokenName is set.
            AmountTextDisplayed = Amount.ToString() + "." + TokenName;
            PriceTextDisplayed = "$" + Price.ToString();

            // Resolved last. EnterAmountAction and the async actions call Translate on it.
            Translator = DependencyService.Get<ITranslator>();
        }
        #endregion
        #region Methods
        /// <summary>
        /// Backspace for whichever field is active. In amount mode it recomputes Price from the
        /// shortened amount, and in price mode it recomputes Amount.
        /// </summary>
        private void ClearAction()
        {
            if (CurrentValueToEnterIsAmount)
            {
                if (Amount > 0)
                {
                    if (AmountText.Length >= 1)
                    {
                        AmountText = AmountText.Remove(AmountText.Length - 1);

                        // Removing the last character can leave an empty string, and it is reset
                        // to "0". This keeps double.Parse working.
                        AmountText = AmountText != "" ? AmountText : "0";

                        // Numbers are parsed again from the text as it stands. A trailing dot
                        // stays in the text as typed and parses as the number before it. For
                        // example, "1.5" becomes "1." after one key press, and Amount becomes 1.
                        Amount = double.Parse(AmountText, CultureInfo.InvariantCulture);
                        // Price follows the new amount at the price service's USD price, as in
                        // NumberAction.
                        Price = App.CryptoExchange.Convert("WAX", "USD", Amount);
                        PriceText = Price.ToString(CultureInfo.InvariantCulture);

                        UpdateDisplayedValue();
                    }
                }
                else
                {
                    // While Amount is 0, only a trailing '.' or '0' is removed. For example,
                    // "0.00" becomes "0.0", and "0" becomes "" and is reset to "0".
                    if (AmountText.EndsWith('.') || AmountText.EndsWith('0'))
                    {
                        if (AmountText.Length >= 1)
                        {
                            AmountText = AmountText.Remove(AmountText.Length - 1);

                            AmountText = AmountText != "" ? AmountText : "0";

                            // After a cut, the text can end in a dot, as when "0.0" becomes "0.".
                            // In that case Amount and Price keep their values, and only the
                            // display is refreshed.
                            if (AmountText[AmountText.Length - 1] != '.')
                            {
                                Amount = double.Parse(AmountText, CultureInfo.InvariantCulture);
                                Price = App.CryptoExchange.Convert("WAX", "USD", Amount);
                                PriceText = Price.ToString(CultureInfo.InvariantCulture);
                            }

                            UpdateDisplayedValue();
                        }
                    }
                }
            }
            else
            {
                // Price mode changes nothing while Price is 0.
                if (Price > 0)
                {

                    if (PriceText.Length >= 1)
                    {
                        PriceText = PriceText.Remove(PriceText.Length - 1);

                        PriceText = PriceText != "" ? PriceText : "0";

                        Price = double.Parse(PriceText, CultureInfo.InvariantCulture);
                        // Dividing by the USD price of one WAX turns the price back into an
                        // amount.
                        Amount = Price / App.CryptoExchange.Convert("WAX", "USD", 1);
                        AmountText = Amount.ToString(CultureInfo.InvariantCulture);

                        UpdateDisplayedValue();
                    }
                }
            }
        }

        /// <summary>
        /// Closes only the topmost modal page.
        /// </summary>
        private async Task BackAction()
        {
            await _page.Navigation.PopModalAsync();
        }


        /// <summary>
        /// The recipient name must be 5 to 12 characters long, and no lookup may be running. A null
        /// name gives a null length, and both comparisons are then false, so the command stays
        /// disabled.
        /// </summary>
        private bool CanEnterReceipientAccount() => !IsBusy && RecipientAccount?.Length >= 5 && RecipientAccount?.Length <= 12;


        /// <summary>
        /// Checks that the recipient exists on chain before it opens the amount page. The work runs
        /// on a background thread, and each error is logged to CrashLogger and shown as an alert.
        /// </summary>
        async Task EnterRecipientAccountAction()
        {
            // Setting IsBusy disables both relay commands through IsBusyChanged.
            IsBusy = true;

            await Task.Run(async () =>
            {
                try
                {
                    // The client is set up again from the current account's key, API and chain id
                    // before each call. A false result shows an alert and leaves the lambda, and
                    // IsBusy is still reset afterwards.
                    if (!EosClient.Init(App.CurrentAccount.PrivateKey, App.CurrentAPI, App.CurrentChainId))
                    {
                        await ShowAlert(Translator.Translate("Local account does not match"), "Warning");
                        return;
                    }

                    // The result is discarded. Only whether the call throws decides if the flow
                    // goes on.
                    await EosClient.GetAccount(RecipientAccount);

                    // Navigation is posted to the main thread because this code runs inside
                    // Task.Run. The post is not awaited, so IsBusy can be reset before the page
                    // appears.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _page.Navigation.PushModalAsync(new CreateTransaction_Amount(this));
                    });
                }
                catch (EosSharp.Core.Exceptions.ApiErrorException ex)
                {
                    CrashLogger.SetCustomKey("Title", ex.error?.name);

                    CrashLogger.SetCustomKey("description", ex.error?.what);

                    // Details are numbered from 1 as separate crash-log keys, "Detail 1", "Detail
                    // 2" and so on.
                    int index = 0;
                    foreach (var item in ex.Details())
                    {
                        index++;
                        CrashLogger.SetCustomKey($"Detail {index}", $"File: {item?.file}, Line {item?.line_number}, Msg: {item?.message}");
                    }

                    CrashLogger.Report(ex);

                    // Only the first detail message, else the error's description, is shown to the
                    // user.
                    await ShowAlert(ex.FirstMessage(), "Warning");
                }
                catch (EosSharp.Core.Exceptions.ApiException ex)
                {
                    CrashLogger.Report(ex);

                    // The raw response body is read as JSON to build a "code: message" alert; a body
                    // that is not JSON gives the HTTP status and the body.
                    var response = ex.ContentJson();

                    await ShowAlert($"{response.code}: {response.message}", "Warning");
                }
                catch (Exception ex)
                {
                    CrashLogger.Report(ex);

                    string msg = ex.Message;
                    // A message that contains this text is replaced by a translated one. Any other
                    // message is shown as it stands.
                    if (ex.Message.Contains("Account does not exists"))
                    {
                        msg = Translator.Translate("This account does not exist in Blockchain");
                    }
                    await ShowAlert(msg, "Warning");
                }
            });

            // Runs after the background work ends, whether it navigated, returned early or caught
            // an error.
            IsBusy = false;
        }

        /// <summary>
        /// Sends the transfer from the current account to RecipientAccount on a background thread.
        /// It shows the completion popup when the send succeeds and an alert when it fails.
        /// </summary>
        async Task ConfirmAction()
        {
            IsBusy = true;

            await Task.Run(async () =>
            {
                try
                {
                    if (!EosClient.Init(App.CurrentAccount.PrivateKey, App.CurrentAPI, App.CurrentChainId))
                    {
                        await ShowAlert(Translator.Translate("Local account does not match"), "Warning");
                        return;
                    }

                    // A null memo becomes empty before it is passed to CreateTransaction.
                    if (Memo == null)
                        Memo = string.Empty;

                    // Amount is turned into invariant text, then into a decimal, then formatted
                    // with exactly eight decimals and the WAX symbol. For example, 25 gives
                    // "25.00000000 WAX" and 0.123456789 gives "0.12345679 WAX".
                    string quantity = string.Format(CultureInfo.InvariantCulture, "{0:0.00000000} WAX",
                        decimal.Parse(Amount.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));

                    await EosClient.CreateTransaction(App.CurrentAccount.AccountName, RecipientAccount, quantity, Memo);

                    // The popup takes this view model, and its OkConfirmCommand closes the flow.
                    await PopupNavigation.Instance.PushAsync(
                        new Popup_CreateTransaction_CompleteMessage(this), true);
                }
                catch (EosSharp.Core.Exceptions.ApiErrorException ex)
                {
                    CrashLogger.SetCustomKey("Title", ex.error?.name);

                    CrashLogger.SetCustomKey("description", ex.error?.what);

                    int index = 0;
                    foreach (var item in ex.Details())
                    {
                        index++;
                        CrashLogger.SetCustomKey($"Detail {index}", $"File: {item?.file}, Line {item?.line_number}, Msg: {item?.message}");
                    }

                    CrashLogger.Report(ex);

                    // This error code gets a generic translated message. All other API errors show
                    // the first detail message, else the error's description.
                    if (ex.error?.code == 3050003)
                    {
                        await ShowAlert(Translator.Translate("Transaction could not be completed"), "Warning");
                    }
                    else
                    {
                        await ShowAlert(ex.FirstMessage(), "Warning");
                    }
                }
                catch (EosSharp.Core.Exceptions.ApiException ex)
                {
                    CrashLogger.Report(ex);

                    // As in EnterRecipientAccountAction, the body becomes a "code: message" alert.
                    var response = ex.ContentJson();

                    await ShowAlert($"{response.code}: {response.message}", "Warning");
                }
                catch (Exception ex)
                {
                    CrashLogger.Report(ex);

                    await ShowAlert(ex.Message, "Warning");
                }
            });

            IsBusy = false;
        }

        /// <summary>
        /// Flips the keypad's target. Neither text is changed, so both keep what they hold.
        /// </summary>
        void SwitchAction()
        {
            CurrentValueToEnterIsAmount = !CurrentValueToEnterIsAmount;
        }

        /// <summary>
        /// Closes the completion popup, then pops five modal pages one after another, each awaited
        /// before the next.
        /// </summary>
        async Task OkConfirmAction()
        {
            await PopupNavigation.Instance.PopAsync();

            for (int i = 0; i < 5; i++)
                await _page.Navigation.PopModalAsync();

        }

        #endregion

        #region Events

        /// <summary>
        /// Runs the checks in order and stops at the first one that fails, with a toast. For
        /// example, an amount of 0.00005 fails the first check, whatever the price.
        /// </summary>
        async Task EnterAmountAction()
        {
            if (Amount < 0.0001)
            {

                await Toast(Translator.Translate("Please Enter Amount"));
                return;
            }

            if (Price < 0.0001)
            {

                await Toast("Please Enter Price");
                return;
            }

            // Amount can't exceed TokenAmount, and Price can't exceed TokenPrice.
            if (Amount > TokenAmount)
            {

                await Toast(Translator.Translate("Insufficient funds amount"));
                return;
            }

            if (Price > TokenPrice)
            {

                await Toast("Insufficient funds price");
                return;
            }
            // Only input that passes every check reaches the confirm page.
            await _page.Navigation.PushModalAsync(new CreateTransaction_ConfirmAndSend(this));
        }

        /// <summary>
        /// Keypad input. It appends to the active text field and keeps Amount and Price in step
        /// through the price service's USD price.
        /// </summary>
        async Task NumberAction(string value)
        {
            if (CurrentValueToEnterIsAmount)
            {
                if (value != ".")
                {
                    // A lone "0" is replaced, and any other text is appended to. For example, "0"
                    // then "5" gives "5", and "5" then "0" gives "50". Length and decimal places
                    // are not limited.
                    AmountText = AmountText != "0" ? AmountText + value : value;
                    Amount = double.Parse(AmountText, CultureInfo.InvariantCulture);

                    // Price follows the amount at the price service's USD price. For example, at
                    // 0.08 an amount of 25 gives a price of 2.
                    Price = App.CryptoExchange.Convert("WAX", "USD", Amount);
                    PriceText = Price.ToString(CultureInfo.InvariantCulture);



                    UpdateDisplayedValue();
                }
                else
                {
                    // A dot is added only once. The text is rebuilt from Amount, so 12 gives "12."
                    // and 0 gives "0.". Amount itself stays unchanged until the next digit.
                    if (!AmountText.Contains("."))
                    {
                        AmountText = Amount != 0 ? Amount + value : 0 + value;

                        UpdateDisplayedValue();
                    }
                }
            }
            else
            {
                if (value != ".")
                {
                    // Follows the same replace-or-append rule as the amount text.
                    PriceText = PriceText != "0" ? PriceText + value : value;
                    Price = double.Parse(PriceText, CultureInfo.InvariantCulture);

                    // The reverse of the amount-to-price ratio. For example, at 0.08 a price of 2
                    // gives an amount of 25. AmountText is rebuilt from the result, so it may carry
                    // many decimals.
                    Amount = Price / App.CryptoExchange.Convert("WAX", "USD", 1);
                    AmountText = Amount.ToString(CultureInfo.InvariantCulture);

                    UpdateDisplayedValue();
                }
                else
                {
                    if (!PriceText.Contains("."))
                    {
                        // Follows the same single-dot rule as the amount text, with the text
                        // rebuilt from Price.
                        PriceText = Price != 0 ? Price + value : 0 + value;

                        UpdateDisplayedValue();
                    }
                }
            }
        }

        /// <summary>
        /// Builds both display strings from the typed text, not from the parsed numbers. For
        /// example, AmountText "12" with TokenName "WAX" gives "12.WAX", and PriceText "2" gives
        /// "$2".
        /// </summary>
        void UpdateDisplayedValue()
        {
            AmountTextDisplayed = AmountText + "." + TokenName;
            PriceTextDisplayed = "$" + PriceText;
        }

        /// <summary>
        /// Without these calls, both relay commands would keep a stale enabled state after IsBusy
        /// changes, because their can-execute checks read IsBusy.
        /// </summary>
        protected override void IsBusyChanged()
        {
            base.IsBusyChanged();

            EnterRecipientAccountCommand.RaiseCanExecuteChanged();
            ConfirmCommand.RaiseCanExecuteChanged();
        }


        #endregion
    }
}
