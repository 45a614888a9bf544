/*
 * Maps one wallet account to a row of the SQLite Accounts table and raises change notifications
 * for the name, PIN and private key. The PIN and private key are never columns. SecurePin turns
 * Pin into a salted hash string that is stored in SecuredPin, and IsSecuredPin checks a candidate
 * against that string. The private key lives in platform secure storage under a key built from ID,
 * so ID must already be set, normally by inserting the row, before SavePrivateKey or
 * LoadPrivateKey is called.
 */
using GaldeVo.WaxWallet.Enums;
using GaldeVo.WaxWallet.Helpers;
using SQLite;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace GaldeVo.WaxWallet.Models
{
    [Table("Accounts")]
    public class AccountModel : INotifyPropertyChanged
    {
        private string mAccountName;
        private string mPin;
        private string mPrivateKey;

        public virtual event PropertyChangedEventHandler PropertyChanged;

        public virtual void RaisePropertyChanged(string propName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }

        [AutoIncrement]
        [PrimaryKey]
        public int ID { get; set; }

        [Required]
        public BlockChainType BlockChainType { get; set; }

        /// <summary>
        /// The account name has fixed length of 12 characters.
        /// </summary>
        [Required]
        [SQLite.MaxLength(12)]
        [MinLength(12)]
        public string AccountName { get => mAccountName; set { mAccountName = value; RaisePropertyChanged(nameof(AccountName)); }}

        /// <summary>
        /// Computed and not stored: the BlockChainType name, then a dot, then AccountName.
        /// </summary>
        [Ignore]
        public string AccountBlockchainAndName { get => $"{BlockChainType}.{AccountName}"; }

        [Required]
        public string PublicKey { get; set; }

        /// <summary>
        /// Ignored by SQLite, so only the SecuredPin derived from it is persisted.
        /// </summary>
        [Required]
        [MinLength(6)]
        [Ignore]
        public string Pin { get => mPin; set { mPin = value; RaisePropertyChanged(nameof(Pin));  } }

        public string SecuredPin { get; set; }

        [Ignore]
        [Required]
        public string PrivateKey { get => mPrivateKey; set { mPrivateKey = value; RaisePropertyChanged(nameof(PrivateKey)); } }

        /// <summary>
        /// The count is written into every SecuredPin, and IsSecuredPin reads it back, so changing
        /// it leaves existing values verifiable.
        /// </summary>
        const int PinHashIterations = 100000;

        /// <summary>
        /// Stores the PIN as "iterations.salt.hash" (base64): PBKDF2-SHA256 with a random salt.
        /// </summary>
        public void SecurePin()
        {
            // A fresh 16-byte salt on each call means the same PIN yields a different SecuredPin
            // every time.
            var salt = new byte[16];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(salt);
            SecuredPin = $"{PinHashIterations}.{Convert.ToBase64String(salt)}.{Convert.ToBase64String(PinHash(Pin, salt, PinHashIterations))}";
        }

        /// <summary>
        /// Whether pin is the secured PIN; a SecuredPin stored before salting (the plain SHA-256
        /// hex of the PIN) still matches.
        /// </summary>
        public bool IsSecuredPin(string pin)
        {
            var parts = SecuredPin?.Split('.');
            // A null SecuredPin, or one without exactly three dot-separated parts, falls back to
            // the unsalted comparison.
            if (parts?.Length != 3)
                return SecuredPin == StringHelper.StringSha256Hash(pin);
            // Rehashes using the stored salt and count, then compares base64 text; malformed
            // base64 or a malformed count throws a FormatException.
            return Convert.ToBase64String(PinHash(pin, Convert.FromBase64String(parts[1]), int.Parse(parts[0]))) == parts[2];
        }

        static byte[] PinHash(string pin, byte[] salt, int iterations)
        {
            // Derives 32 bytes; a null pin throws.
            using (var pbkdf2 = new Rfc2898DeriveBytes(pin, salt, iterations, HashAlgorithmName.SHA256))
                return pbkdf2.GetBytes(32);
        }

        public async Task SavePrivateKey()
        {
            // The key is tied to ID, so two accounts that share an ID overwrite each other.
            await SecureStorage.SetAsync($"AccountId_{this.ID}", PrivateKey);
        }

        public async Task LoadPrivateKey()
        {
            // Replaces PrivateKey, with null when nothing is stored, and raises PropertyChanged.
            PrivateKey = await SecureStorage.GetAsync($"AccountId_{this.ID}");
        }
    }
}
