/*
 * Contract for types that fill their points through one parameterless call.
 */
using GaldeVo.WaxWallet.Models;

namespace GaldeVo.WaxWallet.Interfaces
{
    public interface IFillPoints
    {
        void FillPoints();
    }
}
