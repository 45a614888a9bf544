/*
 * A text input whose title label doubles as a placeholder: the label sits inside the field, then
 * moves up and grows slightly when the field gains focus or holds text, and returns when focus
 * leaves an empty field. BindingContext is set to the control itself, so its XAML bindings read
 * this class's bindable properties. Focus changes animate the label over 100 ms. A Text value set
 * while the field is unfocused snaps the label into place without animation. The inner entry's
 * Completed and TextChanged events are re-raised from this control, and IsEnabled is copied onto
 * the inner entry.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Elements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FloatingEntry : ContentView
    {
        private int placeHolderFontSize = 13;
        private int titleFontSize = 14;
        /// <summary>
        /// Y offset of the raised title. The resting placeholder position is X 10, Y 0.
        /// </summary>
        private int transitionY = -30;

        #region Entries
        public static readonly BindableProperty MaxLengthProperty =
                                   BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(int), 200);
        public static readonly BindableProperty TitleColorProperty =
                                    BindableProperty.Create(nameof(TitleColor), typeof(Color), typeof(Color), (Color)Application.Current.Resources["MainColorLightText"]);
        public static readonly BindableProperty TextProperty =
                                    BindableProperty.Create(nameof(Text), typeof(string), typeof(string), string.Empty, propertyChanged: async (bindable, oldValue, newValue) =>
                                    {
                                        FloatingEntry entry = (FloatingEntry)bindable;

                                        // While the field is focused, the focus handlers own the
                                        // label's position, so typing does not move it. For
                                        // example, a view model setting "abc" on an unfocused
                                        // field snaps the label to Y -30 at size 14.
                                        if (!entry.txtInput.IsFocused)
                                        {
                                            if (!string.IsNullOrEmpty((string)newValue))
                                            {
                                                await entry.MoveTitleUp(false);
                                            }
                                            else
                                            {
                                                await entry.MoveTitleDown(false);
                                            }
                                        }
                                    });
        public static readonly BindableProperty TitleProperty =
                                  BindableProperty.Create(nameof(Title), typeof(string), typeof(string), string.Empty);
        public static readonly BindableProperty ReturnTypeProperty =
                                  BindableProperty.Create(nameof(ReturnType), typeof(ReturnType), typeof(FloatingEntry), ReturnType.Default, BindingMode.TwoWay);
        public static readonly BindableProperty IsPasswordProperty =
                                  BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(FloatingEntry), false, BindingMode.TwoWay);
        public static readonly BindableProperty KeyboardProperty =
                                          BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(FloatingEntry), Keyboard.Default, BindingMode.TwoWay, coerceValue: (bindable, value) => (Keyboard)value ?? Keyboard.Default);

        public event EventHandler Completed;
        public event EventHandler TextChanged;

        #endregion


        #region Properties

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }
        public Color TitleColor
        {
            get { return (Color)GetValue(TitleColorProperty); }
            set { SetValue(TitleColorProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public ReturnType ReturnType
        {
            get { return (ReturnType)GetValue(ReturnTypeProperty); }
            set { SetValue(ReturnTypeProperty, value); }
        }
        public bool IsPassword
        {
            get { return (bool)GetValue(IsPasswordProperty); }
            set { SetValue(IsPasswordProperty, value); }
        }

        public Keyboard Keyboard
        {
            get { return (Keyboard)GetValue(KeyboardProperty); }
            set { SetValue(KeyboardProperty, value); }
        }

        #endregion

        public FloatingEntry()
        {
            InitializeComponent();

            // Bindings in the XAML resolve against this control, not against any context inherited
            // from the page.
            BindingContext = this;

            // These starting values match MoveTitleDown(false): X 10, the default Y of 0, and font
            // size 13.
            lblTitle.TranslationX = 10;

            lblTitle.FontSize = placeHolderFontSize;
        }

        #region methods

        /// <summary>
        /// Passes focus to the inner entry only when enabled. When disabled, it does nothing.
        /// </summary>
        public void Focus()
        {
            if (IsEnabled)
            {
                txtInput.Focus();
            }
        }
        #endregion

        #region Events
        private async void OnEntryFocused(object sender, FocusEventArgs e)
        {
            // If text is present, the label is already raised, either by the Text callback or by
            // an earlier focus.
            if (string.IsNullOrEmpty(Text))
            {
                await MoveTitleUp(true);
            }

            // The colour changes on every focus change, whether or not the label moved.
            TitleColor = (Color)Application.Current.Resources["MainColor"];
        }

        private async void OnEntryUnfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(Text))
            {
                await MoveTitleDown(true);
            }

            TitleColor = (Color)Application.Current.Resources["MainColorLightText"];
        }

        private Task MoveTitleUp(bool animated)
        {
            if (animated)
            {
                // X animates from 10 to 0 and Y to -30 at the same time as the font grows from 13
                // to 14. WhenAll completes once both animations have finished.
                var translateY = lblTitle.TranslateTo(0, transitionY, 100);
                var fontSize = AnimateFontSize(titleFontSize);

                return Task.WhenAll(translateY, fontSize);
            }
            else
            {
                lblTitle.TranslationX = 0;
                lblTitle.TranslationY = transitionY;
                lblTitle.FontSize = titleFontSize;

                return Task.CompletedTask;
            }
        }
        private Task MoveTitleDown(bool animated)
        {
            if (animated)
            {
                // This reverses MoveTitleUp: back to X 10 and Y 0 with font size 13.
                var translateY = lblTitle.TranslateTo(10, 0, 100);
                var fontSize = AnimateFontSize(placeHolderFontSize);

                return Task.WhenAll(translateY, fontSize);
            }
            else
            {
                lblTitle.TranslationX = 10;
                lblTitle.TranslationY = 0;
                lblTitle.FontSize = placeHolderFontSize;

                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Tapping the title label focuses the input, since the label can cover part of it.
        /// </summary>
        private void OnTitleTapped(object sender, EventArgs e)
        {
            if (IsEnabled)
            {
                txtInput.Focus();
            }
        }

        /// <summary>
        /// Runs a named animation from the current FontSize to the target, with frames 5 ms apart
        /// over 100 ms on a linear curve. The returned task completes from the finished callback,
        /// with a result that is true when the animation was cancelled rather than completed.
        /// </summary>
        private Task AnimateFontSize(int fontSize)
        {
            var t = new TaskCompletionSource<bool>();

            lblTitle.Animate("FontSizeAnimation", (d) =>
            {
                lblTitle.FontSize = d;
            }, lblTitle.FontSize, fontSize, 5, 100, Easing.Linear, (v, c) => t.SetResult(c));

            return t.Task;
        }

        private void OnEntryCompleted(object sender, EventArgs e)
        {
            // The event is re-raised with this control as sender, so subscribers see the
            // FloatingEntry rather than the inner Entry.
            Completed?.Invoke(this, e);
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            TextChanged?.Invoke(this, e);
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Enabled state is mirrored onto the inner entry so that disabling the control also
            // blocks typing. Focus and the title tap check IsEnabled separately.
            if (propertyName == nameof(IsEnabled))
            {
                txtInput.IsEnabled = IsEnabled;
            }
        }
        #endregion
    }
}
