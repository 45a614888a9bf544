using GaldeVo.WaxWallet.Elements;
using GaldeVo.WaxWallet.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views {
    public partial class Home_Settings_KeyManagement_Details : ContentPage {

        /// <summary>
        /// The private key frame is the only row bound to DetailsDisplay. The options button passes
        /// itself as the command parameter to ToggleDetailsWindow.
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
                Text = "Generate",
                Margin = new Thickness(0, 0, 0, 10),
                Padding = new Thickness(10, 0, 10, 0),
                FontSize = 12,
                Opacity = 0.7,
                TextColor = StaticColor("PrimaryText"),
                BackgroundColor = StaticColor("WhiteBackground"),
                BorderColor = Color.Transparent,
                BorderWidth = 0
            };
            button.SetBinding(Button.CommandProperty, "GenerateNewKeyPair");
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
            this.optionsBtn.SetBinding(Button.CommandProperty, "ToggleDetailsWindow");
            this.optionsBtn.CommandParameter = this.optionsBtn;
            Grid.SetRow(this.optionsBtn, 0);
            Grid.SetColumn(this.optionsBtn, 2);
            headerGrid.Children.Add(this.optionsBtn);

            contentGrid.Children.Add(headerGrid);

            var detailsStack = new StackLayout { Orientation = StackOrientation.Vertical };
            Grid.SetRow(detailsStack, 1);
            Grid.SetColumn(detailsStack, 0);

            detailsStack.Children.Add(CreateDetailFrame("PublicAddress", "PublicKey", out _));
            detailsStack.Children.Add(CreateSeparator());
            detailsStack.Children.Add(CreateDetailFrame("PrivateAddress", "PrivateKey", out _));
            detailsStack.Children.Add(CreateSeparator());
            detailsStack.Children.Add(CreateDetailFrame("PublicKey", "PublicKey", out var publicKeyLabel));
            this.pubKeyLbl = publicKeyLabel;
            detailsStack.Children.Add(CreateSeparator());
            var privateKeyFrame = CreateDetailFrame("PrivateKey", "PrivateKey", out var privateKeyLabel);
            this.privKeyLbl = privateKeyLabel;
            privateKeyFrame.SetBinding(VisualElement.IsVisibleProperty, "DetailsDisplay");
            detailsStack.Children.Add(privateKeyFrame);

            contentGrid.Children.Add(detailsStack);

            popupFrameRadius.Content = contentGrid;
            this.Content = popupFrameRadius;
        }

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
            // The path is resolved against the page's BindingContext, which is inherited by this
            // label once the frame sits in the page tree.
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
        /// Passes a null service provider, so this only works while TranslateExtension.ProvideValue
        /// resolves the text from Text alone and never reads the provider.
        /// </summary>
        private static string Translate(string key) {
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static Color StaticColor(string key) {
            // A missing key throws KeyNotFoundException, and a key holding a non-Color value
            // throws InvalidCastException, while the page is being built.
            return (Color)Application.Current.Resources[key];
        }

        private static string StaticString(string key) {
            return (string)Application.Current.Resources[key];
        }
    }
}
