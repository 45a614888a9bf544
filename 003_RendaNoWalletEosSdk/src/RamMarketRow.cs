/*
 * Maps one row of the system rammarket table; GetRAMPrice divides Quote.Balance by Base.Balance.
 */
namespace RendaNo.Wallet.EosSdk
{
    public class RamMarketValue
    {
        public string Balance { get; set; }
        public string Weight { get; set; }
    }

    public class RamMarketRow
    {
        public string Supply { get; set; }
        public RamMarketValue Base { get; set; }
        public RamMarketValue Quote { get; set; }
    }
}
