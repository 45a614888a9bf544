/*
 * Builds the token choices for a transaction-creation page: the constructor fills a list with one
 * active token whose Scour text is a table format string filled with 0.
 */
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.ViewModels;
using GaldeVo.WaxWallet;
using GaldeVo.WaxWallet.ViewModels.Core;
using System.Collections.Generic;
using RuntimeSupport;

namespace GaldeVo.WaxWallet.ViewModels
{
	public class CreateTransaction_SelectToken_ViewModel : BaseViewModel
	{
		/// <summary>
		/// Assigned once in the constructor, and TokensList returns this same instance.
		/// </summary>
		readonly List<Token> _tokensList;
		public List<Token> TokensList => _tokensList;

		public CreateTransaction_SelectToken_ViewModel(Xamarin.Forms.Page page) : base(page)
		{
            _tokensList = new List<Token>()
			{
				new Token{Name = HiddenStringTable.Get(23128), Image = HiddenStringTable.Get(25380), Scour = string.Format(HiddenStringTable.Get(26080), 0), Active = true },
			};
		}
	}
}
