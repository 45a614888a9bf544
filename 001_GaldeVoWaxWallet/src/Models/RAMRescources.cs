/*
 * Holds used and maximum RAM figures as doubles, both freely settable.
 */
namespace GaldeVo.WaxWallet.Models
{
    public class RAMRescources
    {
		public double Used { get; set; }
		public double Max { get; set; }
	}
}
