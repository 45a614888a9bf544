/*
 * Wrapper for the v2 get_account reply, holding the single account object.
 */
namespace RendaNo.Wallet.EosSdk.EosSharpEx
{
    public class GetAccountResponseV2
    {
        public Account account;
    }
}
