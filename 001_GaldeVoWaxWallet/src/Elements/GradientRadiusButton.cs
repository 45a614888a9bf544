namespace GaldeVo.WaxWallet.Elements
{
    /// <summary>
    /// A gradient button with rounded corners (CornerRadius).
    /// </summary>
    public class GradientRadiusButton : GradientButton
    {
    }
}
