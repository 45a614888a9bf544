/*
 * Social login providers with explicit values 1 to 4; zero matches none.
 */
namespace GaldeVo.WaxWallet.Enums
{
    public enum SocialAccountType
    {
        Google = 1,
        Facebook = 2,
        Twitter = 3,
        Github = 4
    }
}
