/*
 * Shape of the v2 get_tokens reply: an account and its tokens, each with symbol, precision, amount
 * and contract.
 */
using System.Collections.Generic;

namespace RendaNo.Wallet.EosSdk.EosSharpEx
{
    public class Token
    {
        public string symbol { get; set; }
        public int precision { get; set; }
        /// <summary>
        /// The decimal type keeps parsed amounts free of binary floating-point rounding.
        /// </summary>
        public decimal amount { get; set; }
        public string contract { get; set; }
    }
    public class GetCurrencyBalanceResponseV2
    {
        public string account { get;set;}
        public List<Token> tokens { get;set;}
    }
}
