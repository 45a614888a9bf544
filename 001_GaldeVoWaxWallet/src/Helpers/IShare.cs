/*
 * Abstracts asynchronously sharing a Xamarin.Forms image under a given name.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.Helpers
{
    public interface IShare
    {
        Task ShareImage(string name, Xamarin.Forms.ImageSource image);
    }
}
