/*
 * Supported chains; Wax is pinned to 1, so zero matches no member.
 */
namespace GaldeVo.WaxWallet.Enums
{
    public enum BlockChainType
    {
        Wax = 1
    }
}
