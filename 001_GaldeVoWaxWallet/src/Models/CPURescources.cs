/*
 * Holds CPU usage and limit as numbers and the staked amounts as strings, with no logic.
 */
namespace GaldeVo.WaxWallet.Models
{
    public class CPURescources
    {
        public long Used { get; set; }
        public long Max { get; set; }
        public string TotalStaked { get; set; }
        public string SelfStaked { get; set; }
        public string DelegatedStacked { get; set; }
    }
}
