/*
 * Abstracts getting a string identifier for the device running the app.
 */
namespace GaldeVo.WaxWallet.Dependencies
{
    public interface IDevice
    {
        string GetIdentifier();
    }
}
