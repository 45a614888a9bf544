/*
 * Abstracts converting an amount between two named currencies, returning a double.
 */
namespace GaldeVo.WaxWallet.CryptoExchange
{
    public interface ICryptoExchangeProvider
    {
        double Convert(string from, string to, double amount);
    }
}
