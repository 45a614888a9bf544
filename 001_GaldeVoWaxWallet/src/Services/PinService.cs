namespace GaldeVo.WaxWallet.Services
{
    public class PinService
    {
        /// <summary>
        /// The PIN held in a value read through SecureService. The device's secure storage keeps
        /// it encrypted and gives it back decrypted, so the value is the PIN itself.
        /// </summary>
        public string Decrypt(string value)
        {
            return value;
        }
    }
}
