/*
 * Shows one account's key pair on a page whose view tree is built in code and bound to a view
 * model made from that account. The constructor runs InitializeComponent first because it assigns
 * the key labels that the copy tap handlers attach to. Each time the page appears, a static PIN
 * authentication flag decides whether the view model shows or hides the private key row. Tapping
 * either key label copies its current text and shows a translated toast.
 */
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.Services;
using GaldeVo.WaxWallet.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GaldeVo.WaxWallet.Elements;
using Plugin.Toast;
using Plugin.Toast.Abstractions;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home_Settings_KeyManagement_Details : ContentPage
    {
        /// <summary>
        /// Set as BindingContext, so every binding path used below (BackCommand, OptionsCommand,
        /// Account, Blockchain, PublicKey, PrivateKey, PrivateIsVisible) resolves against this
        /// object.
        /// </summary>
        Home_Settings_KeyManagement_Details_ViewModel ViewModel;

        public ITranslator Translator { get; set; }
        /// <summary>
        /// Assigned inside InitializeComponent and given OptionsCommand as its command and itself
        /// as the command parameter.
        /// </summary>
        Button optionsBtn;
        /// <summary>
        /// Both key labels come from CreateDetailFrame's out parameter; the constructor's tap
        /// handlers read their bound text.
        /// </summary>
        Label pubKeyLbl;
        Label privKeyLbl;
        public Home_Settings_KeyManagement_Details(AccountModel account)
        {
            // Must come before the gesture wiring below, since pubKeyLbl and privKeyLbl are null
            // until this runs.
            InitializeComponent();
            ViewModel = new Home_Settings_KeyManagement_Details_ViewModel(this, account);

            BindingContext = ViewModel;
            this.Translator = DependencyService.Get<ITranslator>();

            var pubKeyTap = new TapGestureRecognizer();
            pubKeyTap.Tapped += async (s, e) =>
            {
                // Copies whatever text the PublicKey binding currently shows.
                await Clipboard.SetTextAsync(pubKeyLbl.Text);
                UserDialogs.ShowToast(this.Translator.Get("Ui-Text-Copied", "Copied!"));
            };

            pubKeyLbl.GestureRecognizers.Add(pubKeyTap);
            var privKeyTap = new TapGestureRecognizer();
            privKeyTap.Tapped += async (s, e) =>
            {
                await Clipboard.SetTextAsync(privKeyLbl.Text);
                UserDialogs.ShowToast(this.Translator.Get("Ui-Text-Copied", "Copied!"));
            };

            privKeyLbl.GestureRecognizers.Add(privKeyTap);
        }

        /// <summary>
        /// The private key frame is the only row bound to PrivateIsVisible. The options button passes
        /// itself as the command parameter to OptionsCommand.
        /// </summary>
        private void InitializeComponent() {
            this.Resources = new ResourceDictionary();
            this.Resources.Add("IsRTLConvertor", new IsRTLConvertor());
            this.BackgroundImageSource = "activitybackground.png";

            var popupFrameRadius = new PopupFrameRadius {
                BackgroundColor = StaticColor("WhiteBackground"),
                Padding = new Thickness(0),
                Margin = new Thickness(0, 35, 0, 0)
            };
            popupFrameRadius.SetValue(PopupFrameRadius.CornerRadiusProperty, new CornerRadius(10));

            var contentGrid = new Grid {
                Margin = new Thickness(0, 20, 0, 0),
                BackgroundColor = StaticColor("WhiteBackground")
            };
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = 40 });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var headerGrid = new Grid { Margin = new Thickness(5, 0, 5, 0) };
            Grid.SetRow(headerGrid, 0);
            Grid.SetColumn(headerGrid, 0);
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 25 });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 25 });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = 25 });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var button = new Button {
                FontFamily = StaticString("RobotoRegular"),
                Text = "Back",
                Margin = new Thickness(0, 0, 0, 10),
                Padding = new Thickness(10, 0, 10, 0),
                FontSize = 12,
                Opacity = 0.7,
                TextColor = StaticColor("PrimaryText"),
                BackgroundColor = StaticColor("WhiteBackground"),
                BorderColor = Color.Transparent,
                BorderWidth = 0
            };
            button.SetBinding(Button.CommandProperty, "BackCommand");
            Grid.SetRow(button, 0);
            Grid.SetColumn(button, 0);
            headerGrid.Children.Add(button);

            var label = new Label {
                Text = Translate("KeyPair"),
                FontSize = 16,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 10, 10),
                TextColor = StaticColor("SecondaryText")
            };
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, 1);
            headerGrid.Children.Add(label);

            this.optionsBtn = new Button {
                FontFamily = StaticString("RobotoRegular"),
                Text = "\uF2BC",
                Padding = new Thickness(10, 0, 10, 10),
                Opacity = 0.7,
                TextColor = StaticColor("PrimaryText"),
                BackgroundColor = StaticColor("WhiteBackground"),
                BorderColor = Color.Transparent,
                BorderWidth = 0
            };
            this.optionsBtn.SetBinding(Button.CommandProperty, "OptionsCommand");
            this.optionsBtn.CommandParameter = this.optionsBtn;
            Grid.SetRow(this.optionsBtn, 0);
            Grid.SetColumn(this.optionsBtn, 2);
            headerGrid.Children.Add(this.optionsBtn);

            contentGrid.Children.Add(headerGrid);

            var detailsStack = new StackLayout { Orientation = StackOrientation.Vertical };
            Grid.SetRow(detailsStack, 1);
            Grid.SetColumn(detailsStack, 0);

            detailsStack.Children.Add(CreateDetailFrame("PublicAddress", "Account", out _));
            detailsStack.Children.Add(CreateSeparator());
            detailsStack.Children.Add(CreateDetailFrame("PrivateAddress", "Blockchain", out _));
            detailsStack.Children.Add(CreateSeparator());
            detailsStack.Children.Add(CreateDetailFrame("PublicKey", "PublicKey", out var publicKeyLabel));
            this.pubKeyLbl = publicKeyLabel;
            detailsStack.Children.Add(CreateSeparator());
            var privateKeyFrame = CreateDetailFrame("PrivateKey", "PrivateKey", out var privateKeyLabel);
            this.privKeyLbl = privateKeyLabel;
            privateKeyFrame.SetBinding(VisualElement.IsVisibleProperty, "PrivateIsVisible");
            detailsStack.Children.Add(privateKeyFrame);

            contentGrid.Children.Add(detailsStack);

            popupFrameRadius.Content = contentGrid;
            this.Content = popupFrameRadius;
        }

        /// <summary>
        /// Returns a frame with a translated title above a value label bound to valuePath; the
        /// label is also handed out so callers can keep it, as the key rows do for tap-to-copy.
        /// </summary>
        private static Frame CreateDetailFrame(string titleKey, string valuePath, out Label valueLabel) {
            var titleLabel = new Label {
                Text = Translate(titleKey),
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                TextColor = StaticColor("SecondaryText")
            };

            valueLabel = new Label {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                TextColor = StaticColor("PrimaryText"),
                Opacity = 0.8
            };
            valueLabel.SetBinding(Label.TextProperty, valuePath);

            var stackLayout = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0)
            };
            stackLayout.Children.Add(titleLabel);
            stackLayout.Children.Add(valueLabel);

            return new Frame {
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent,
                Margin = new Thickness(0),
                HasShadow = false,
                Padding = new Thickness(20, 0, 20, 0),
                Content = stackLayout
            };
        }

        private static BoxView CreateSeparator() {
            return new BoxView {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 1,
                BackgroundColor = StaticColor("GrayBackground"),
                Opacity = 0.4
            };
        }

        /// <summary>
        /// Uses TranslateExtension directly, passing null as the service provider, and casts its
        /// result to string.
        /// </summary>
        private static string Translate(string key) {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        /// <summary>
        /// Reads an application-wide resource; a value that is not a Color makes the cast throw.
        /// </summary>
        private static Color StaticColor(string key) {
            return (Color)Application.Current.Resources[key];
        }

        private static string StaticString(string key) {
            return (string)Application.Current.Resources[key];
        }

        /// <summary>
        /// Copies the public key text, then shows a toast through CrossToastPopUp only if the
        /// clipboard reports text; the value read back is not used.
        /// </summary>
        private async void optionsBtn_Clicked(object s, EventArgs e)
        {
            await Xamarin.Essentials.Clipboard.SetTextAsync(pubKeyLbl.Text);
            if (Xamarin.Essentials.Clipboard.HasText)
            {
                await Xamarin.Essentials.Clipboard.GetTextAsync();
                CrossToastPopUp.Current.ShowToastMessage(Translator.Translate("copied_to_clipboard"), ToastLength.Short);
            }
        }

        /// <summary>
        /// Runs on every appearance, so returning to the page after the flag changes updates the
        /// private key row's visibility.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (SetPinViewModel.IsAuthenticated)
            {
                ViewModel.ShowPrivateKey();
            }
            else
            {
                ViewModel.HidePrivateKey();
            }
        }

        /// <summary>
        /// Same flow as optionsBtn_Clicked, but copies the private key label's text.
        /// </summary>
        private async void privKeyLbl_Clicked(object s, EventArgs e)
        {
            await Xamarin.Essentials.Clipboard.SetTextAsync(privKeyLbl.Text);
            if (Xamarin.Essentials.Clipboard.HasText)
            {
                await Xamarin.Essentials.Clipboard.GetTextAsync();
                CrossToastPopUp.Current.ShowToastMessage(Translator.Translate("copied_to_clipboard"), ToastLength.Short);
            }
        }
    }
}
