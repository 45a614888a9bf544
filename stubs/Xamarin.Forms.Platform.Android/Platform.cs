// Stand-in for Xamarin.Forms.Platform.Android's Platform (Xamarin.Forms for Android is not served; no Android here):
// it shows the application's pages. It renders nothing: for each element shown (the main page, navigation and
// modal pushes, popups, elements added later) it enables the element, lays out a root page to the screen's size,
// creates the element's exported renderer, if any, and calls it as Android does (SetElement: OnElementChanged,
// then OnElementPropertyChanged on changes). It sends Appearing and Disappearing as the shown page changes, raises
// ScreenChanged with the page on screen (the top popup, else the top page), and keeps the alerts, action sheets
// and prompts that pages open until they are answered (the device side: OpenDialogs, answered with the arguments'
// SetResult). Device.OpenUri lands in OpenedUris.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class Platform
    {
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> Renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        static readonly List<object> Dialogs = new List<object>();
        static readonly object DialogSubscriber = new object();

        readonly Context _context;
        readonly Xamarin.Forms.Application _application;
        Page _page;
        Page _screen;

        Platform(Context context, Xamarin.Forms.Application application)
        {
            _context = context;
            _application = application;
        }

        public static Platform Current { get; private set; }

        public static ConcurrentQueue<Uri> OpenedUris { get; } = new ConcurrentQueue<Uri>();

        public static event EventHandler<Page> ScreenChanged;

        public static event EventHandler<object> DialogShown;

        public static IReadOnlyList<object> OpenDialogs
        {
            get { lock (Dialogs) return Dialogs.Where(IsOpen).ToArray(); }
        }

        // The page on top of the navigation and modal stacks.
        public Page Page => _page;

        // The page on screen: the top popup, else Page.
        public Page Screen => _screen;

        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            return Renderers.TryGetValue(element, out var renderer) ? renderer : null;
        }

        internal static void Show(Context context, Xamarin.Forms.Application application)
        {
            if (Current != null)
                Current.Detach();
            Current = new Platform(context, application);
            Current.Attach();
        }

        void Attach()
        {
            _application.PropertyChanged += OnApplicationPropertyChanged;
            _application.ModalPushed += OnModalPushed;
            _application.ModalPopped += OnModalPopped;
            _application.DescendantAdded += OnDescendantAdded;
            _application.DescendantRemoved += OnDescendantRemoved;
            PopupNavigation.Instance.Pushed += OnPopupPushed;
            PopupNavigation.Instance.Popped += OnPopupPopped;
            lock (DialogSubscriber)
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(DialogSubscriber, Page.AlertSignalName);
                MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(DialogSubscriber, Page.ActionSheetSignalName);
                MessagingCenter.Unsubscribe<Page, PromptArguments>(DialogSubscriber, Page.PromptSignalName);
                MessagingCenter.Subscribe<Page, AlertArguments>(DialogSubscriber, Page.AlertSignalName, (page, arguments) => OpenDialog(arguments));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(DialogSubscriber, Page.ActionSheetSignalName, (page, arguments) => OpenDialog(arguments));
                MessagingCenter.Subscribe<Page, PromptArguments>(DialogSubscriber, Page.PromptSignalName, (page, arguments) => OpenDialog(arguments));
            }
            if (_application.MainPage != null)
                Render(_application.MainPage);
            Update();
        }

        void Detach()
        {
            _application.PropertyChanged -= OnApplicationPropertyChanged;
            _application.ModalPushed -= OnModalPushed;
            _application.ModalPopped -= OnModalPopped;
            _application.DescendantAdded -= OnDescendantAdded;
            _application.DescendantRemoved -= OnDescendantRemoved;
            PopupNavigation.Instance.Pushed -= OnPopupPushed;
            PopupNavigation.Instance.Popped -= OnPopupPopped;
        }

        void OnApplicationPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Xamarin.Forms.Application.MainPage))
                OnUiThread(() =>
                {
                    if (_application.MainPage != null)
                        Render(_application.MainPage);
                    Update();
                });
        }

        void OnModalPushed(object sender, ModalPushedEventArgs e) => OnUiThread(() => { Render(e.Modal); Update(); });

        void OnModalPopped(object sender, ModalPoppedEventArgs e) => OnUiThread(Update);

        void OnDescendantAdded(object sender, ElementEventArgs e) => OnUiThread(() => { Render(e.Element); if (e.Element is Page) Update(); });

        void OnDescendantRemoved(object sender, ElementEventArgs e)
        {
            if (e.Element is Page)
                OnUiThread(Update);
        }

        void OnPopupPushed(object sender, PopupNavigationEventArgs e) => OnUiThread(() => { Render(e.Page); Update(); });

        void OnPopupPopped(object sender, PopupNavigationEventArgs e) => OnUiThread(Update);

        void OnPagePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentPage")
                OnUiThread(Update);
        }

        static void OnUiThread(Action action)
        {
            if (Device.IsInvokeRequired)
                Device.BeginInvokeOnMainThread(action);
            else
                action();
        }

        void Render(Element element)
        {
            if (element is VisualElement visual && !Renderers.TryGetValue(visual, out _))
            {
                visual.IsPlatformEnabled = true;
                // A page at the root of the screen fills it.
                if (element is Page && !(element.Parent is Page))
                    visual.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
                // When no renderer is exported for the element's type, none is created or stored,
                // so GetRenderer gives null for that element; Xamarin.Forms on Android falls back
                // to a default renderer there instead.
                var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(visual, _context);
                if (renderer != null)
                {
                    Renderers.Add(visual, renderer);
                    renderer.SetElement(visual);
                }
                if (element is IPageContainer<Page> container)
                    ((Page)container).PropertyChanged += OnPagePropertyChanged;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToArray())
                Render(child);
        }

        static Page Leaf(Page page)
        {
            while (page is IPageContainer<Page> container && container.CurrentPage != null)
                page = container.CurrentPage;
            return page;
        }

        // Sends Appearing and Disappearing as the page under the popups changes, and tells when the screen changes.
        void Update()
        {
            if (Current != this)
                return;
            var modals = _application.NavigationProxy.ModalStack;
            var root = modals.Count > 0 ? modals[modals.Count - 1] : _application.MainPage;
            var page = root == null ? null : Leaf(root);
            if (page != _page)
            {
                var old = _page;
                _page = page;
                if (old != null)
                {
                    var oldRoot = old;
                    while (oldRoot.Parent is Page parent)
                        oldRoot = parent;
                    if (oldRoot != root)
                        oldRoot.SendDisappearing();
                    old.SendDisappearing();
                }
                root?.SendAppearing();
                page?.SendAppearing();
            }
            var popups = PopupNavigation.Instance.PopupStack;
            var screen = popups.Count > 0 ? popups[popups.Count - 1] : _page;
            if (screen != _screen)
            {
                _screen = screen;
                ScreenChanged?.Invoke(this, screen);
            }
        }

        static bool IsOpen(object dialog)
        {
            switch (dialog)
            {
                case AlertArguments alert:
                    return !alert.Result.Task.IsCompleted;
                case ActionSheetArguments sheet:
                    return !sheet.Result.Task.IsCompleted;
                case PromptArguments prompt:
                    return !prompt.Result.Task.IsCompleted;
                default:
                    return false;
            }
        }

        static void OpenDialog(object arguments)
        {
            lock (Dialogs)
            {
                Dialogs.RemoveAll(dialog => !IsOpen(dialog));
                Dialogs.Add(arguments);
            }
            DialogShown?.Invoke(null, arguments);
        }
    }
}
