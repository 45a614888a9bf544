/*
 * Token supply row that GetStat reads from the stat table.
 */
namespace RendaNo.Wallet.EosSdk
{
    public class Stat
    {
        public string Supply { get; set; }
        public string Max_Supply { get; set; }
    }
}
