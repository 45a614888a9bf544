// Stand-in for EosSharp's sign provider interface (the package is not served here): signs packed transactions.
using System.Collections.Generic;

namespace EosSharp.Core.Interfaces
{
    public interface ISignProvider
    {
        /// <summary>Signatures (SIG_K1_...) over sha256(chain id ‖ packed transaction ‖ 32 zero bytes).</summary>
        IEnumerable<string> Sign(string chainId, byte[] packedTransaction);
    }
}
