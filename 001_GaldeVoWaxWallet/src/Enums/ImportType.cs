/*
 * Two import modes; New takes the implicit value zero, Existing one.
 */
namespace GaldeVo.WaxWallet.Enums
{
    public enum ImportType
    {
        New,
        Existing
    }
}
