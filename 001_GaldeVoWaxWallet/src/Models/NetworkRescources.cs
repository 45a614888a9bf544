/*
 * Holds used and maximum amounts as whole numbers, with the staked amounts kept as text.
 */
namespace GaldeVo.WaxWallet.Models
{
    public class NetworkRescources
    {
		public long Used { get; set; }
		public long Max { get; set; }
		public string TotalStaked { get; set; }
		public string SelfStaked { get; set; }
		public string DelegatedStacked { get; set; }
	}
}
