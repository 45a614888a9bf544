using Xamarin.Forms;

namespace GaldeVo.WaxWallet.Elements
{
    /// <summary>
    /// An editor that shows Placeholder in PlaceholderColor while it is empty (both come from
    /// Editor).
    /// </summary>
    public class PlaceholderEditor : Editor
    {
    }
}
