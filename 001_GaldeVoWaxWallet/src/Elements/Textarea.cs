/*
 * An Editor subclass that adds no behavior of its own.
 */
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.Elements
{
    public class Textarea : Editor
    {
        public Textarea()
        {

        }

    }
}
