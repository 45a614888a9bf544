using System.Security.Cryptography;
using System.Text;

namespace GaldeVo.WaxWallet.Helpers
{
    public static class StringHelper
    {
        /// <summary>
        /// Lower-case hex of the SHA-256 of the text's UTF-8 bytes; the stored form of a PIN.
        /// </summary>
        public static string StringSha256Hash(string text)
        {
            using (var sha256 = SHA256.Create())
            {
                var hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(text));
                var builder = new StringBuilder();
                foreach (var b in hash)
                    builder.Append(b.ToString("x2"));
                return builder.ToString();
            }
        }
    }
}
