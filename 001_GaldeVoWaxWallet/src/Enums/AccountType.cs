/*
 * Two account categories, Normal and Test, with implicit values zero and one.
 */
namespace GaldeVo.WaxWallet.Enums
{
    public enum AccountType
    {
        Normal,
        Test
    }
}
