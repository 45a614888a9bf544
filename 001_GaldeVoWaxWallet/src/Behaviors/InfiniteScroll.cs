/*
 * Fires a load-more command when scrolling reaches the end of a list. Attaching hooks the list's
 * item-appearing and context-changed events, and detaching unhooks them and drops the list
 * reference. Each item that appears is compared with the last entry of the list's items.
 */
using System;
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.Behaviors
{
    /// <summary>
    /// Runs LoadMoreCommand when the list's last item comes into view. The behaviour takes the
    /// list's binding context, so LoadMoreCommand can be bound to the list's view model.
    /// </summary>
    public class InfiniteScroll : Behavior<ListView>
    {
        public static readonly BindableProperty LoadMoreCommandProperty = BindableProperty.Create(nameof(LoadMoreCommand), typeof(ICommand), typeof(InfiniteScroll), null);

        public ICommand LoadMoreCommand
        {
            get => (ICommand)GetValue(LoadMoreCommandProperty);
            set => SetValue(LoadMoreCommandProperty, value);
        }

        public ListView AssociatedObject { get; private set; }

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);

            AssociatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnListBindingContextChanged;
            bindable.ItemAppearing += OnItemAppearing;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            base.OnDetachingFrom(bindable);

            bindable.BindingContextChanged -= OnListBindingContextChanged;
            bindable.ItemAppearing -= OnItemAppearing;
            AssociatedObject = null;
        }

        private void OnListBindingContextChanged(object sender, EventArgs e)
        {
            // Keeps the context copied at attach time in step when the list gets a new view model,
            // so the command binding follows it.
            BindingContext = AssociatedObject.BindingContext;
        }

        private void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var items = AssociatedObject.ItemsSource as IList;

            // Only an ItemsSource that implements IList is checked, so any other source, an empty
            // list or any item but the last never fires. Items are compared by reference, so with
            // 20 items only items[19] triggers, and only if the command exists and
            // CanExecute(null) is true.
            if (items != null && items.Count > 0 && e.Item == items[items.Count - 1] && LoadMoreCommand != null && LoadMoreCommand.CanExecute(null))
                LoadMoreCommand.Execute(null);
        }
    }
}
