/*
 * Carries a user's id, email, first name and last name as plain strings.
 */
namespace GaldeVo.WaxWallet.Models
{
    public class FacebookUser
    {
        public string Id { get; set; }
        public string Email { get; set; }
        public string First_Name { get; set; }
        public string Last_Name { get; set; }
    }
}
