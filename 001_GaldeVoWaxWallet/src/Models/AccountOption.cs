/*
 * Plain data holder for an account choice: its blockchain, display name, description, image,
 * address, private key and account type, with no logic.
 */
using GaldeVo.WaxWallet.Enums;

namespace GaldeVo.WaxWallet.Models
{
    public class AccountOption
    {
        public BlockChainType BlockChainType { get; set; }
        public string Name { get; set; }
        public string Desc { get; set; }
        public string Image { get; set; }
        public string Address { get; set; }
        public string PrivateKey { get; set; }
        public AccountType AccountType { get; set; }
    }
}
