/*
 * Abstracts an asynchronous QR scan that completes with the scanned text.
 */
using System.Threading.Tasks;

namespace GaldeVo.WaxWallet.Dependencies
{
    public interface IQrScanningService
    {
        Task<string> ScanAsync();
    }
}
