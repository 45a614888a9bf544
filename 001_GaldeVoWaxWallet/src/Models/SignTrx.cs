/*
 * Groups four strings with a text-to-text data map, all publicly settable.
 */
using System.Collections.Generic;

namespace GaldeVo.WaxWallet.Models
{
    public class SignTrx
    {
        public string Account { get; set; }
        public string Name { get; set; }
        public string Actor { get; set; }
        public string Permission { get; set; }
		/// <summary>
		/// Every value is a string, so any other type must be converted first.
		/// </summary>
		public Dictionary<string,string> Data { get; set; }
    }
}
