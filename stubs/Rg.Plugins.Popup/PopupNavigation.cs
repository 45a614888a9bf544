// Stand-in for Rg.Plugins.Popup's PopupNavigation (the package is not served here): the stack of
// popups shown over the current page. Callable from any thread: the change runs on the UI thread
// (at once when already there, else posted with Device.BeginInvokeOnMainThread) and the returned
// Task completes when it is done. The platform stand-in shows and hides popups on Pushed/Popped.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigationEventArgs : EventArgs
    {
        public PopupNavigationEventArgs(PopupPage page)
        {
            Page = page;
        }

        public PopupPage Page { get; }
    }

    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> _stack = new List<PopupPage>();

        public event EventHandler<PopupNavigationEventArgs> Pushed;
        public event EventHandler<PopupNavigationEventArgs> Popped;

        public IReadOnlyList<PopupPage> PopupStack
        {
            get { lock (_stack) return _stack.ToArray(); }
        }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            return OnMainThread(() =>
            {
                // The popup joins the app's tree (resources, bindings), and its Navigation reaches
                // the page beneath.
                page.Parent = Application.Current;
                page.NavigationProxy.Inner = Application.Current.MainPage.Navigation;
                lock (_stack) _stack.Add(page);
                page.SendAppearing();
                Pushed?.Invoke(this, new PopupNavigationEventArgs(page));
            });
        }

        public Task PopAsync(bool animate = true)
        {
            return OnMainThread(() =>
            {
                PopupPage top;
                lock (_stack) top = _stack.Count == 0 ? null : _stack[_stack.Count - 1];
                if (top != null)
                    Remove(top);
            });
        }

        public Task PopAllAsync(bool animate = true)
        {
            return OnMainThread(() =>
            {
                var pages = PopupStack;
                for (int i = pages.Count - 1; i >= 0; i--)
                    Remove(pages[i]);
            });
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            return OnMainThread(() => Remove(page));
        }

        void Remove(PopupPage page)
        {
            lock (_stack)
                if (!_stack.Remove(page))
                    return;
            page.SendDisappearing();
            Popped?.Invoke(this, new PopupNavigationEventArgs(page));
        }

        static Task OnMainThread(Action action)
        {
            var done = new TaskCompletionSource<bool>();
            Action run = () =>
            {
                try
                {
                    action();
                    done.SetResult(true);
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            };
            if (Device.IsInvokeRequired)
                Device.BeginInvokeOnMainThread(run);
            else
                run();
            return done.Task;
        }
    }
}
