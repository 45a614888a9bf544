/*
 * Count object in v2 get_actions: a number plus its relation string.
 */
namespace RendaNo.Wallet.EosSdk.EosSharpEx
{
    public class TotalExV2
    {
        public int value { get; set; }
        public string relation { get; set; }
    }
}
