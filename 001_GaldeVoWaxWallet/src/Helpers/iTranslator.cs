namespace GaldeVo.WaxWallet.Helpers
{
    public interface ITranslator
    {
        /// <summary>
        /// Returns the translated form of the given text.
        /// </summary>
        string Translate(string Text);

        /// <summary>
        /// Returns the translation of key, or fallback when there is none.
        /// </summary>
        string Get(string key, string fallback);
    }
}
