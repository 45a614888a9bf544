using System;
using System.ComponentModel;
using System.Threading.Tasks;
using GaldeVo.WaxWallet.Dependencies;
using Plugin.Toast;
using Plugin.Toast.Abstractions;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.ViewModels.Core
{
    /// <summary>
    /// Base of the app's view models: the page they drive, the busy flag, change notification,
    /// alerts, toasts and the crash logger.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        protected Page _page;

        private bool _isBusy;

        public ICrashLogger CrashLogger { get; set; }

        public BaseViewModel(Page page = null)
        {
            _page = page;
            CrashLogger = DependencyService.Get<ICrashLogger>();
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy == value)
                    return;

                _isBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
                IsBusyChanged();
            }
        }

        /// <summary>
        /// Called after IsBusy changes.
        /// </summary>
        protected virtual void IsBusyChanged()
        {
        }

        public virtual event PropertyChangedEventHandler PropertyChanged;

        public virtual void RaisePropertyChanged(string propName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }

        /// <summary>
        /// Shows the message on the main thread over the view model's page (or the main page) and
        /// returns without waiting for the user; title is the alert's title.
        /// </summary>
        public async Task ShowAlert(string message, string title = default)
        {
            async void displayAlert()
            {
                await (_page ?? Application.Current.MainPage).DisplayAlert(title, message, "OK");
            }
            try
            {
                Device.BeginInvokeOnMainThread(displayAlert);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public async Task Toast(string message)
        {
            CrossToastPopUp.Current.ShowToastMessage(message, ToastLength.Short);
        }
    }
}
