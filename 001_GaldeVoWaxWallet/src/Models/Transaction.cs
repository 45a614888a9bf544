/*
 * Holds one transaction's details entirely as strings, so dates and prices stay unparsed text
 * here.
 */
namespace GaldeVo.WaxWallet.Models
{
    public class Transaction
    {
        public string Address { get; set; }
        public string Date{ get; set; }
        public string Image { get; set; }
        public string Score { get; set; }
        public string Price { get; set; }
        public string Hash { get; set; }
        public string Memo { get; set; }       
      }
}
