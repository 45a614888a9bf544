/*
 * Maps a row of the SQLite Keys table that pairs an account name with a public key, and its
 * auto-increment ID is assigned on insert.
 */
using GaldeVo.WaxWallet.Helpers;
using SQLite;
using System.ComponentModel.DataAnnotations;
using Xamarin.Essentials;

namespace GaldeVo.WaxWallet.Models
{
    [Table("Keys")]
    public class KeyModel
    {
        [AutoIncrement]
        [PrimaryKey]
        public int ID { get; set; }

        [Required]
        public string AccountName { get; set; }

        [Required]
        public string DataExchangePublicKey { get; set; }
    }
}
