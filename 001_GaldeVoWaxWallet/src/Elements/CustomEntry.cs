/*
 * Entry subclass with no added members; it behaves as a plain Entry.
 */
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.Elements
{
    public class CustomEntry : Entry
    {
    }
}
