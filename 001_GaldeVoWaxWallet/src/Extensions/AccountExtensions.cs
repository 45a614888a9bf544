using System.Linq;
using System.Threading.Tasks;
using EosSharp.Core.Helpers;
using GaldeVo.WaxWallet.Models;
using RendaNo.Wallet.EosSdk;

namespace GaldeVo.WaxWallet.Extensions
{
    public static class AccountExtensions
    {
        /// <summary>
        /// Fills PublicKey from PrivateKey, and AccountName with the first chain account that key
        /// controls, read from the chain (which throws when the key controls none). EosClient must be
        /// initialised first.
        /// </summary>
        public static async Task LoadInfoByPrivateKey(this AccountModel account)
        {
            account.PublicKey = CryptoHelper.PrivKeyStringToPubKeyString(account.PrivateKey);

            // Run off the caller's thread, since callers block on the returned task.
            var accountNames = await Task.Run(() => EosClient.GetKeyAccounts(account.PublicKey)).ConfigureAwait(false);

            account.AccountName = accountNames.FirstOrDefault();
            await EosClient.GetAccount(account.AccountName).ConfigureAwait(false);
        }
    }
}
