/*
 * Supplies a bindable list of account choices, seeded in the constructor with one normal Wax
 * option whose description goes through a translator taken from the Xamarin.Forms
 * DependencyService.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GaldeVo.WaxWallet.Enums;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.ViewModels.Core;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.ViewModels
{
    public class ImportAccountListViewModel : BaseViewModel
    {
        List<AccountOption> _accountOptions;

        public List<AccountOption> AccountOptions
        {
            get => _accountOptions;
            set
            {
                _accountOptions = value;
                // Bindings hear only when the whole list is replaced; changes inside the list
                // raise nothing.
                RaisePropertyChanged(nameof(AccountOptions));
            }
        }

        ITranslator _translator;
        public ITranslator Translator
        {
            get => _translator;
            set
            {
                _translator = value;
            }
        }
        public ImportAccountListViewModel(Page page) : base(page)
        {
            // Must run before the list is built, because the option's description calls the
            // translator.
            Translator = DependencyService.Get<ITranslator>();

            // Setting the field directly means no change notification fires during construction.
            _accountOptions = new List<AccountOption>
            {
                new AccountOption()
                {
                   Name = System.Convert.ToString("bmV3IGFjY291bnQ="),
                   Image = System.Convert.ToString("bmV3YWNjb3VudGljb24ucG5n"),
                   Desc = Translator.Translate(System.Convert.ToString("TmV3IGFjY291bnQgYWRkcmVzcw==")),
                   AccountType = AccountType.Normal,
                   BlockChainType = BlockChainType.Wax
                }
            };
        }
    }
}
