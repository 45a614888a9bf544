/*
 * Contract for types that clear their points through one parameterless call.
 */
namespace GaldeVo.WaxWallet.Interfaces
{
    public interface IClearPoints
    {
        void ClearPoints();
    }
}
