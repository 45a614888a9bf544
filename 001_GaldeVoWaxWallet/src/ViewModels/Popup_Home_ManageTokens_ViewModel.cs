/*
 * Supplies the token list for the manage-tokens popup, built once in the constructor and exposed
 * read-only by reference.
 */
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.ViewModels.Core;
using System.Collections.Generic;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.ViewModels
{
    public class Popup_Home_ManageTokens_ViewModel : BaseViewModel
    {
        readonly List<Token> _TokensList;
        public List<Token> TokensList => _TokensList;
        public Popup_Home_ManageTokens_ViewModel(Page page) : base(page)
        {
            // Starts with one active Wax token.
            _TokensList = new List<Token>
            {
                new Token(){Name = "Wax", Image = "wax.png" , Scour = "4", Active = true},
            };
        }
    }
}
