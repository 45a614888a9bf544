/*
 * A view model for the external sign-in page, with Google, Facebook, one-click and clear-accounts
 * commands that each run an async action guarded by IsBusy. The Google and Facebook actions end
 * any existing session, log in, and if an email comes back, build a SocialAccount and pass it to
 * CreateSocialAccount. That method empties the local social-account store, saves the one account
 * and opens the account-creation popup. The one-click path opens the same popup with a true flag
 * and saves nothing.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using GalaSoft.MvvmLight.Command;
using Plugin.GoogleClient;
using Plugin.GoogleClient.Shared;
using Plugin.FacebookClient;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.Views;
using GaldeVo.WaxWallet.Enums;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Interfaces;
using GaldeVo.WaxWallet.ViewModels.Core;

namespace GaldeVo.WaxWallet.ViewModels
{
    public class ExternalSigninViewModel : BaseViewModel
    {
        /// <summary>
        /// Assigned from CrossGoogleClient.Current at the start of every Google sign-in, not in the
        /// constructor.
        /// </summary>
        private IGoogleClientManager _googleClientManager;
        private IFacebookClient _facebookClientManager;
        public RelayCommand GoogleSigninCommand { get; set; }
        public RelayCommand FacebookSigninCommand { get; set; }
        public ICommand CleanSocialAccountsCommand { get; set; }
        public ICommand OneClickCommand { get; set; }
        public ITranslator Translator { get; set; }
        public RelayCommand TryFirebaseCommand { get; set; }
        private bool _isGoogleLoggedIn;

        public ExternalSigninViewModel(Page page) : base(page)
        {
            // RelayCommand takes an Action, so each returned Task is dropped and the command
            // returns at the action's first await. Each action handles its own exceptions and
            // resets IsBusy, and the canExecute delegates read that flag.
            GoogleSigninCommand = new RelayCommand(() => GoogleSigninAction(), () => !IsBusy);
            FacebookSigninCommand = new RelayCommand(() => FacebookSigninAction(), () => !IsBusy);
            CleanSocialAccountsCommand = new RelayCommand(() => CleanSocialAccountsAction(), () => !IsBusy);
            OneClickCommand = new RelayCommand(() => OneClickAction(), () => !IsBusy);
            
            // Resolved once through DependencyService. Both sign-in flows use it to translate the
            // GmailError message shown when the provider returns no email.
            Translator = DependencyService.Get<ITranslator>();
        }

        /// <summary>
        /// Empties the social-account store, then opens ImportRegister. If the delete fails, the
        /// page is not pushed and the error is reported and shown.
        /// </summary>
        private async Task CleanSocialAccountsAction()
        {
            try
            {
                IsBusy = true;
                await App.SocialAccDb.DeleteAllAccountsAsync();
                await _page.Navigation.PushAsync(new ImportRegister());
                IsBusy = false;
            }
            catch (Exception ex)
            {
                CrashLogger.Report(ex);
                await Application.Current.MainPage.DisplayAlert(CommonMessage.Error, ex.Message, CommonMessage.Ok);
                IsBusy = false;
            }
        }

        private async Task GoogleSigninAction()
        {
            IsBusy = true;

            try
            {
                _googleClientManager = CrossGoogleClient.Current;
                // Logging out first means LoginAsync always starts without a stored Google
                // session.
                if (_googleClientManager.IsLoggedIn)
                    _googleClientManager.Logout();

                try
                {
                    try
                    {
                        var response = await _googleClientManager.LoginAsync();
                        // Without an email, no SocialAccount is built or saved. IsBusy is cleared
                        // before the alert is awaited, so the commands can run again while it
                        // shows.
                        if (string.IsNullOrEmpty(response.Data.Email))
                        {
                            IsBusy = false;
                            await ShowAlert(Translator.Translate(CommonMessage.GmailError), CommonMessage.Alert);
                            return;
                        };

                        var socialAccount = new SocialAccount
                        {
                            SocialAccountType = SocialAccountType.Google,
                            FID = response.Data.Id,
                            Email = response.Data.Email,
                            Name = response.Data.Name,
                        };
                        await CreateSocialAccount(socialAccount);
                        IsBusy = false;
                    }
                    catch (Exception ex)
                    {
                        CrashLogger.Report(ex);
                        await Application.Current.MainPage.DisplayAlert(CommonMessage.Error, ex.Message, CommonMessage.Ok);
                        IsBusy = false;
                    }
                    IsBusy = false;
                }
                catch (GoogleClientBaseException ex)
                {
                    CrashLogger.Report(ex);
                    await Application.Current.MainPage.DisplayAlert(CommonMessage.Error, ex.Message, CommonMessage.Ok);
                    IsBusy = false;
                }
                catch (Exception ex)
                {
                    CrashLogger.Report(ex);
                    IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                CrashLogger.Report(ex);
                IsBusy = false;
            }
        }

        private async Task FacebookSigninAction()
        {
            IsBusy = true;

            try
            {
                // Logout has its own try, so a failed logout is only reported and the login still
                // goes ahead.
                if (CrossFacebookClient.Current.IsLoggedIn)
                {
                    try
                    {
                        CrossFacebookClient.Current.Logout();
                    }
                    catch (Exception ex)
                    {
                        CrashLogger.Report(ex);
                    }
                }

                try
                {
                    _facebookClientManager = CrossFacebookClient.Current;
                    // The login result is not inspected. A cancelled or failed login shows up
                    // through the data request or the deserialized user that follows.
                    await _facebookClientManager.LoginAsync(new string[] { "email", "public_profile" }, FacebookPermissionType.Read);

                    // res.Data is a JSON string deserialized into FacebookUser. Its Id, Email and
                    // name parts fill the SocialAccount.
                    var res = await _facebookClientManager.RequestUserDataAsync(new string[] { "email", "public_profile", "user_gender" }, new string[] { "email" }, FacebookPermissionType.Read);
                    FacebookUser user = JsonConvert.DeserializeObject<FacebookUser>(res.Data);
                    if (string.IsNullOrEmpty(user.Email))
                    {
                        IsBusy = false;
                        await ShowAlert(Translator.Translate(CommonMessage.GmailError), CommonMessage.Alert);
                        return;
                    }

                    var socialAccount = new SocialAccount
                    {
                        SocialAccountType = SocialAccountType.Facebook,
                        FID = user.Id,
                        Email = user.Email,
                        Name = user.First_Name + " " + user.Last_Name,
                    };
                    await CreateSocialAccount(socialAccount);
                    IsBusy = false;
                }
                catch (Exception ex)
                {
                    CrashLogger.Report(ex);
                    await Application.Current.MainPage.DisplayAlert(CommonMessage.Error, ex.Message, CommonMessage.Ok);
                    IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                CrashLogger.Report(ex);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Clears the store before saving, so it holds only this newest account. It then pushes
        /// Popup_CreateAccountList with false and the page height. On success IsBusy is left to the
        /// caller, which clears it once this returns.
        /// </summary>
        private async Task CreateSocialAccount(SocialAccount socialAccount)
        {
            try
            {
                //first remove all logged in social accounts
                await App.SocialAccDb.DeleteAllAccountsAsync();

                await App.SocialAccDb.SaveSaveAsync(socialAccount);

                await PopupNavigation.Instance.PushAsync(new Popup_CreateAccountList(false, _page.Height));
            }
            catch (Exception ex)
            {
                CrashLogger.Report(ex);
                // Errors from the store or popup are reported and shown here; they never reach
                // the callers' alert handlers.
                await Application.Current.MainPage.DisplayAlert(CommonMessage.Error, ex.Message, CommonMessage.Ok);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Saves nothing and only opens the popup with true. Any failure is reported, shown and
        /// clears IsBusy here.
        /// </summary>
        private async Task CreateOneClickAccount()
        {
            try
            {
                await PopupNavigation.Instance.PushAsync(new Popup_CreateAccountList(true, _page.Height));
            }
            catch (Exception ex)
            {
                CrashLogger.Report(ex);
                await Application.Current.MainPage.DisplayAlert(CommonMessage.Error, ex.Message, CommonMessage.Ok);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Since CreateOneClickAccount catches its own exceptions, the handlers here only see what
        /// escapes its catch block.
        /// </summary>
        private async Task OneClickAction()
        {
            IsBusy = true;

            try
            {
                try
                {
                    await CreateOneClickAccount();

                    IsBusy = false;
                }
                catch (Exception ex)
                {
                    CrashLogger.Report(ex);
                    await Application.Current.MainPage.DisplayAlert(CommonMessage.Error, ex.Message, CommonMessage.Ok);
                    IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                CrashLogger.Report(ex);
                IsBusy = false;
            }
        }
    }
}
