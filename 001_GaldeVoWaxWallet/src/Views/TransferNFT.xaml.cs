/*
 * Code-behind for the NFT transfer page: the constructor keeps the given asset, builds a view
 * model tied to this page and to that asset, then binds the page to it.
 */
using GaldeVo.WaxWallet.Elements;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.NFT.AtomicAssets.Dtos;
using GaldeVo.WaxWallet.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TransferNFT : ContentPage
{

    public AssetDto Asset { get; set; }
    public TransferNFTViewModel ViewModel { get; set; }
  
    public TransferNFT(AssetDto asset)
    {
        InitializeComponent();
        Asset = asset;
        ViewModel = new TransferNFTViewModel(this)
        {
            Asset = Asset
        };
        // Because this is assigned last, the XAML bindings see a view model whose Asset is already
        // set.
        BindingContext = ViewModel;
    }
}
