/*
 * Holds three text fields and an on/off flag for one token.
 */
namespace GaldeVo.WaxWallet.Models
{
    public class Token
    {
		public string Name { get; set; }
		public string Image { get; set; }
		public string Scour { get; set; }
		public bool Active { get; set; }
	}
}
