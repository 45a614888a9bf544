/*
 * Pairs a name with a value, both kept as text.
 */
namespace GaldeVo.WaxWallet.Models
{
    public class Stats
    {
		public string Name { get; set; }
		public string Value { get; set; }
	}
}
