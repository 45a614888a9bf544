namespace GaldeVo.WaxWallet.Elements
{
    /// <summary>
    /// A gradient button with rounded corners (BorderRadius).
    /// </summary>
    public class NGradientButton : GradientButton
    {
    }
}
