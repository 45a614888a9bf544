/*
 * Gives the account-creation screen a bindable list of account choices, built once in the
 * constructor with a translated description. The translator is resolved first because each
 * option's description calls it.
 */
using System.Collections.Generic;
using GaldeVo.WaxWallet.Enums;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.Services;
using GaldeVo.WaxWallet.Utils;
using GaldeVo.WaxWallet.ViewModels.Core;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.ViewModels
{
    public class CreateAccountListViewModel : BaseViewModel
    {
        private List<AccountOption> _accountOptions;
        public List<AccountOption> AccountOptions
        {
            get => _accountOptions;
            set
            {
                _accountOptions = value;
                // Notification fires only when the whole list is replaced; adding or removing
                // items in place raises nothing.
                RaisePropertyChanged(nameof(AccountOptions));
            }
        }

        private ITranslator _translator;
        public ITranslator Translator
        {
            get => _translator;
            set => _translator = value;
        }
        public CreateAccountListViewModel(Page page) : base(page)
        {
            // Must run before the list is built, which calls Translator.Translate.
            Translator = DependencyService.Get<ITranslator>();

            // Assigns the field rather than the property, so construction raises no change
            // notification.
            _accountOptions = new List<AccountOption>()
            {
                new AccountOption()
                {
                    Name = Resources.Wax,
                    Image = Statics.WaxLogo,
                    Desc = Translator.Translate(TranslationLines.WaxBlockchainDesc),
                    AccountType = AccountType.Normal,
                    BlockChainType = BlockChainType.Wax,
                },
            };
        }
    }
}
