/*
 * Maps rows of the SocialAccounts SQLite table, where ID is auto-numbered and the account type and
 * FID are marked required.
 */
using GaldeVo.WaxWallet.Enums;
using SQLite;
using System.ComponentModel.DataAnnotations;

namespace GaldeVo.WaxWallet.Models
{
    [Table("SocialAccounts")]
    public class SocialAccount
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        [Required]
        public SocialAccountType SocialAccountType { get; set; }

        [Required]
        public string FID { get; set; }
        /// <summary>
        /// Email and Name carry no required mark and may stay null.
        /// </summary>
        public string Email { get; set; }
        public string Name { get; set; }
    }
}
