using System.Collections.Generic;
using System.Threading.Tasks;
using GaldeVo.WaxWallet.Models;

namespace GaldeVo.WaxWallet.Respositories
{
    /// <summary>
    /// The wallets (accounts) stored on the device.
    /// </summary>
    public class WalletRepository
    {
        public Task<List<AccountModel>> GetAllWalletsAsync()
        {
            return App.Database.GeAccountsAsync();
        }
    }
}
