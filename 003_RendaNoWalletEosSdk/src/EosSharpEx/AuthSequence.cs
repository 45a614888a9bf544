/*
 * Pairs an account name with its sequence value, both kept as text.
 */
namespace RendaNo.Wallet.EosSdk.EosSharpEx
{
    public class AuthSequence
    {
        public string account { get; set; }
        public string sequence { get; set; }
    }

}
