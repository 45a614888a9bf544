/*
 * Collects a numeric PIN from a ten-key pad. Each digit command appends to the Pin list and asks
 * the page to fill a point, and the clear command removes the last digit and clears one point.
 * Once six digits are held, the overridable ProcessPin hook runs. The page given to the
 * constructor is shared state: it is updated only when it implements IFillPoints or IClearPoints.
 * IsBusy gates digit entry, and subclasses call ClearAll to reset entry and override ProcessPin to
 * act on the full PIN.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using GaldeVo.WaxWallet.Interfaces;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.ViewModels.Core;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.ViewModels
{
    public class PinViewModel : BaseViewModel
    {
        #region Fields
        /// <summary>
        /// Digits in entry order. The list is changed in place by Add, RemoveAt and Clear, which
        /// raise no change notification; only assigning a different list through Pin does.
        /// </summary>
        List<int> _pin;
        
        bool _isCreate;
        AccountOption _accountOption;
        #endregion

        #region Properties

        public List<int> Pin
        {
            get => _pin;
            set
            {
                if (_pin != value)
                {
                    _pin = value;
                    RaisePropertyChanged(nameof(Pin));
                }
            }
        }

        public bool IsCreate
        {
            get => _isCreate;
            set => _isCreate = value;
        }

        public AccountOption AccountOption
        {
            get => _accountOption;
            set => _accountOption = value;
        }

        public ICommand ClearCommand { get; set; }
        public ICommand Number1Command { get; set; }
        public ICommand Number2Command { get; set; }
        public ICommand Number3Command { get; set; }
        public ICommand Number4Command { get; set; }
        public ICommand Number5Command { get; set; }
        public ICommand Number6Command { get; set; }
        public ICommand Number7Command { get; set; }
        public ICommand Number8Command { get; set; }
        public ICommand Number9Command { get; set; }
        public ICommand Number0Command { get; set; }
        #endregion

        #region Constructor

        public PinViewModel(Page page) : base(page)
        {
            // Each digit command passes itself as sender, so NumberAction sees a non-null sender,
            // and the digit value is fixed inside each lambda.
            ClearCommand = new Command(async () => await ClearAction());
            Number1Command = new Command(async () => await NumberAction(Number1Command, 1));
            Number2Command = new Command(async () => await NumberAction(Number2Command, 2));
            Number3Command = new Command(async () => await NumberAction(Number3Command, 3));
            Number4Command = new Command(async () => await NumberAction(Number4Command, 4));
            Number5Command = new Command(async () => await NumberAction(Number5Command, 5));
            Number6Command = new Command(async () => await NumberAction(Number6Command, 6));
            Number7Command = new Command(async () => await NumberAction(Number7Command, 7));
            Number8Command = new Command(async () => await NumberAction(Number8Command, 8));
            Number9Command = new Command(async () => await NumberAction(Number9Command, 9));
            Number0Command = new Command(async () => await NumberAction(Number0Command, 0));

            // The list must exist before any command runs, since every action reads Pin.Count.
            Pin = new List<int>();
        }
        #endregion

        /// <summary>
        /// Drops the most recent digit and clears one point on the page. With an empty PIN neither
        /// happens, so repeated clears do nothing.
        /// </summary>
        async Task ClearAction()
        {
            try
            {
                if (Pin.Count > 0)
                {
                    Pin.RemoveAt(Pin.Count - 1);

                    if (_page is IClearPoints x)
                    {
                        x.ClearPoints();
                    }
                }
            }
            catch (System.Exception ex)
            {
                CrashLogger.Report(ex);
            }
        }

        /// <summary>
        /// Calls ClearPoints once per held digit before emptying the list; for example, four digits
        /// give four calls, matching the four points filled earlier.
        /// </summary>
        protected void ClearAll()
        {
            try
            {
                if (Pin.Count > 0)
                {
                    for (int i = 0; i < Pin.Count; i++)
                    {
                        if (_page is IClearPoints x)
                        {
                            x.ClearPoints();
                        }
                    }

                    Pin.Clear();
                }
            }
            catch (System.Exception ex)
            {
                CrashLogger.Report(ex);
            }
        }

        /// <summary>
        /// Hook run after the sixth digit is added. The base version completes at once and does
        /// nothing.
        /// </summary>
        protected virtual Task ProcessPin()
        {
            return Task.CompletedTask;
        }

        async Task NumberAction(object sender, int number)
        {
            try
            {
                // A tap while an earlier one is still running (the delay or ProcessPin below) is
                // dropped, so the PIN never grows past six digits.
                if (sender != null && !IsBusy)
                {
                    IsBusy = true;
                    sender = null;

                    // The digit is stored before the page fills a point, so the filled points
                    // track Pin.Count.
                    Pin.Add(number);

                    if (_page is IFillPoints x)
                    {
                        x.FillPoints();
                    }

                    if (Pin.Count == 6)
                    {
                        // The wait and ProcessPin both run while IsBusy is still true, so taps
                        // made meanwhile are ignored.
                        await Task.Delay(50);

                        await ProcessPin();
                    }

                    sender = new Command(async () => await NumberAction(sender, number));

                    IsBusy = false;
                }

            }
            catch (System.Exception ex)
            {
                // On failure the exception is reported and IsBusy is reset, so later taps are not
                // blocked for good.
                CrashLogger.Report(ex);
                IsBusy = false;
            }
        }
    }
}
