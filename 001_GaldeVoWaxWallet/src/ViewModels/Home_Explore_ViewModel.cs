/*
 * Backs the explore screen. It builds a popup menu whose items are bound to a PopupMenuViewModel
 * for the same page, and exposes a command that opens that menu beside the tapped view. Picking
 * any menu item opens the add-DApp-URL popup. It also fills a banner image collection and a fixed
 * list of four explore entries for the view to bind to.
 */
using System.Collections.Generic;
using System.Windows.Input;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.ViewModels.Core;
using GaldeVo.WaxWallet.Views;
using Rg.Plugins.Popup.Services;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.ViewModels
{
    public class Home_Explore_ViewModel : BaseViewModel
    {
        /// <summary>
        /// Created in the constructor and set as the popup's binding context; assigning a new value
        /// later only replaces the field and does not rebind the existing popup.
        /// </summary>
        private PopupMenuViewModel viewModel;
        public PopupMenuViewModel ViewModel { get => viewModel; set => viewModel = value; }
        public Xam.Plugin.PopupMenu Popup;

        private List<Explores> exploresList;
        public List<Explores> ExploresList { get => exploresList; set => exploresList = value; }

        private ObservableCollection<FileImageSource> imagesList;
        public ObservableCollection<FileImageSource> ImagesList { get => imagesList; set => imagesList = value; }
        private readonly ICommand _optionsCommand;
        public ICommand OptionsCommand => _optionsCommand;

        public Home_Explore_ViewModel(Page page) : base(page)
        {
            ViewModel = new PopupMenuViewModel(page);
            Popup = new Xam.Plugin.PopupMenu()
            {
                BindingContext = ViewModel
            };
            // The menu's items come from the ExploreItems property of the menu view model set as its
            // binding context above.
            Popup.SetBinding(Xam.Plugin.PopupMenu.ItemsSourceProperty, nameof(PopupMenuViewModel.ExploreItems));
            Popup.OnItemSelected += Popup_OnItemSelected;
            // The command parameter is used as the view the menu opens beside; a parameter that is
            // not a View reaches ShowPopup as null.
            _optionsCommand = new Command((sender) => { Popup?.ShowPopup(sender as View); });

            // Three banner entries, all loaded from the same bundled file; ImageSource.FromFile
            // yields a FileImageSource, so the casts hold.
            ImagesList = new ObservableCollection<FileImageSource>
            {
                (FileImageSource)ImageSource.FromFile("im_explore_banner_1.jpg"),
                (FileImageSource)ImageSource.FromFile("im_explore_banner_1.jpg"),
                (FileImageSource)ImageSource.FromFile("im_explore_banner_1.jpg")
            };
            // Four fixed entries that share one image and one description and differ only in name
            // and title.
            ExploresList = new List<Explores>
            {
                new Explores { Name = "Sam Rivera", Image = "sample_pic.png", Desc = "Here's where you can see all the NFTs you own, the Name you can call them with and they can call their created NFT on the RAM Market.", Title = "Does amazing movies" },
                new Explores { Name = "Alex Morgan", Image = "sample_pic.png", Desc = "Here's where you can see all the NFTs you own, the Name you can call them with and they can call their created NFT on the RAM Market.", Title = "Winner of Golden Shoe" },
                new Explores { Name = "Jordan Lee", Image = "sample_pic.png", Desc = "Here's where you can see all the NFTs you own, the Name you can call them with and they can call their created NFT on the RAM Market.", Title = "Winner of Golden Trophy" },
                new Explores { Name = "Albert Einstein", Image = "sample_pic.png", Desc = "Here's where you can see all the NFTs you own, the Name you can call them with and they can call their created NFT on the RAM Market.", Title = "Winner of Golden Medal" }
            };
        }

        /// <summary>
        /// Whatever item is selected, the same add-URL popup is pushed onto the popup navigation
        /// stack; the item text plays no part in what happens.
        /// </summary>
        private void Popup_OnItemSelected(string item)
        {
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Popup_Explore_AddDAppUrl());
        }
    }
}
