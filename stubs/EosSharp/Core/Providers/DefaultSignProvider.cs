// Stand-in for EosSharp's DefaultSignProvider (the package is not served here): signs with one private key.
using System.Collections.Generic;
using EosSharp.Core.Helpers;
using EosSharp.Core.Interfaces;

namespace EosSharp.Core.Providers
{
    public class DefaultSignProvider : ISignProvider
    {
        private readonly string PrivateKey;

        /// <summary>privateKey is a legacy WIF key (5...); it is read when the first transaction is signed.</summary>
        public DefaultSignProvider(string privateKey)
        {
            PrivateKey = privateKey;
        }

        public IEnumerable<string> Sign(string chainId, byte[] packedTransaction)
        {
            return new[] { CryptoHelper.SignDigest(PrivateKey, CryptoHelper.GetSigningDigest(chainId, packedTransaction)) };
        }
    }
}
