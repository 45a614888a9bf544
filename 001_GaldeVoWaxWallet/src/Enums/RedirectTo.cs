/*
 * Navigation targets: Splash is 1, KeyManagement 2, KeyDetail 3; zero matches none.
 */
namespace GaldeVo.WaxWallet.Enums
{
    public enum RedirectTo
    {
        Splash = 1,
        KeyManagement,
        KeyDetail
    }
}
