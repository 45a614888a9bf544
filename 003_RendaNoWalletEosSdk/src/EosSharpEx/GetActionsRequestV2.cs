/*
 * Paging values that GetActionsHybirionV2 copies into its GET query string.
 */
namespace RendaNo.Wallet.EosSdk.EosSharpEx
{
    public class GetActionsRequestV2
    {
        public string account_name;
        public int limit;
        public int skip;
    }
}
