using EosSharp.Core.Helpers;

namespace GaldeVo.WaxWallet.Utilities
{
    public static class KeypairUtility
    {
        /// <summary>
        /// A new random key pair: the private key in WIF and its "EOS…" public key.
        /// </summary>
        public static KeyPair GenerateKeyPair()
        {
            return CryptoHelper.GenerateKeyPair();
        }
    }
}
