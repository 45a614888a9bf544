/*
 * Shows a modal page with the current account's name, blockchain type and a barcode of the account
 * name, and lets the user share it. The constructor fills these from App.CurrentAccount and sets
 * the layout direction. The share handler checks storage permission, asks for it only when the
 * status is Denied, then tries to share the barcode image and falls back to sharing the name as
 * text.
 */
using System.Linq;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using ZXing.Common;
using GaldeVo.WaxWallet.Helpers;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiveBarcode : ContentPage
    {
        public ReceiveBarcode()
        {
            InitializeComponent();
            // Mirrors the whole page for right-to-left languages according to the app-wide IsRTL
            // flag.
            this.FlowDirection = ((App)App.Current).IsRTL ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            accountName.Text = App.CurrentAccount.AccountName;
            // The barcode encodes the account name itself, so scanning it gives the same text
            // shown in the label.
            accountBarcode.BarcodeValue = App.CurrentAccount.AccountName;
            accountType.Text = App.CurrentAccount.BlockChainType.ToString();
        }

        private void Button_Clicked(object sender, System.EventArgs e)
        {
            // Closes this page by popping the modal stack; the call is not awaited, so the handler
            // returns at once.
            Navigation.PopModalAsync();
        }

        private async void Share_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                var storagePermission = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                // Only Denied leads to a request; any other status goes straight to the else
                // branch and shares without asking.
                if (storagePermission == PermissionStatus.Denied)
                {
                    var storageResult = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                    // The result maps each requested permission to its status; only one was
                    // requested, so the first entry is the storage status.
                    var storageStatus = storageResult.FirstOrDefault();

                    // If the user refuses again, nothing is shared and no message is shown.
                    if (storageStatus.Value == PermissionStatus.Granted)
                    {
                        try
                        {
                            try
                            {
                                // The platform IShare service shares the QR picture. If it throws
                                // for any reason, the account name is shared as plain text
                                // instead.
                                await Xamarin.Forms.DependencyService.Get<IShare>().ShareImage("logowithouttext.png", accountBarcode.Source);
                            }
                            catch
                            {
                                await Share.RequestAsync(new ShareTextRequest
                                {
                                    Text = App.CurrentAccount.AccountName,
                                });
                            }
                            return;
                        }
                        catch (System.Exception)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    // Same image-then-text share as the granted path; the surrounding catches
                    // swallow any failure silently.
                    try
                    {
                        try
                        {
                            await Xamarin.Forms.DependencyService.Get<IShare>().ShareImage("logowithouttext.png", accountBarcode.Source);
                        }
                        catch
                        {
                            await Share.RequestAsync(new ShareTextRequest
                            {
                                Text = App.CurrentAccount.AccountName,
                            });
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}
