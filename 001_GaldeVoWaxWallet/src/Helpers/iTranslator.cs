namespace GaldeVo.WaxWallet.Helpers
{
    public interface ITranslator
    {
        /// <summary>
        /// Returns the translated form of the given text.
        /// </summary>
        string Translate(string Text);
    }
}
