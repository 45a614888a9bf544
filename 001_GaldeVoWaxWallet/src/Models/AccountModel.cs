using GaldeVo.WaxWallet.Enums;
using GaldeVo.WaxWallet.Helpers;
using SQLite;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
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

        [Ignore]
        public string AccountBlockchainAndName { get => $"{BlockChainType}.{AccountName}"; }

        [Required]
        public string PublicKey { get; set; }

        [Required]
        [MinLength(6)]
        [Ignore]
        public string Pin { get => mPin; set { mPin = value; RaisePropertyChanged(nameof(Pin));  } }

        public string SecuredPin { get; set; }

        [Ignore]
        [Required]
        public string PrivateKey { get => mPrivateKey; set { mPrivateKey = value; RaisePropertyChanged(nameof(PrivateKey)); } }

        public void SecurePin()
        {
            SecuredPin = StringHelper.StringSha256Hash(Pin);
        }

        public async Task SavePrivateKey()
        {
            await SecureStorage.SetAsync($"AccountId_{this.ID}", PrivateKey);
        }

        public async Task LoadPrivateKey()
        {
            PrivateKey = await SecureStorage.GetAsync($"AccountId_{this.ID}");
        }
    }
}
