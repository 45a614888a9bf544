/*
 * Builds the confirm popup in code, binding fee, amount, memo and its commands.
 */
using GaldeVo.WaxWallet.Elements;
using GaldeVo.WaxWallet.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    public partial class CreateTransaction_ConfirmAndSend : ContentPage
    {
        private void InitializeComponent()
        {
            activity = new ActivityIndicator();
            textArea = new Textarea();
            confirmBtn = new GradientButton();

            var inactiveToButtonColorConverter = new IsRTLConvertor();
            Resources = new ResourceDictionary();
            Resources.Add("inactiveToButtonColorConverter", inactiveToButtonColorConverter);
            BackgroundImageSource = "background_white.png";

            PopupFrameRadius popupFrameRadius = new PopupFrameRadius();
            popupFrameRadius.BackgroundColor = (Color)Application.Current.Resources["PrimaryButtonTextColor"];
            popupFrameRadius.SetValue(PopupFrameRadius.CornerRadiusProperty, new CornerRadiusTypeConverter().ConvertFromInvariantString("20"));
            popupFrameRadius.Padding = new Thickness(0.0);
            popupFrameRadius.Margin = new Thickness(0.0, 35.0, 0.0, 0.0);

            Grid contentGrid = new Grid
            {
                Margin = new Thickness(0.0, 20.0, 0.0, 0.0)
            };
            contentGrid.BackgroundColor = (Color)Application.Current.Resources["PrimaryButtonTextColor"];
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20.0) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20.0) });

            Grid headerGrid = new Grid
            {
                FlowDirection = FlowDirection.LeftToRight,
                Margin = new Thickness(5.0, 0.0, 5.0, 0.0)
            };
            Grid.SetRow(headerGrid, 0);
            Grid.SetColumn(headerGrid, 0);
            headerGrid.BackgroundColor = (Color)Application.Current.Resources["PrimaryButtonTextColor"];
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) });

            Grid headerSpacer = new Grid();
            Grid.SetRow(headerSpacer, 0);
            Grid.SetColumn(headerSpacer, 0);
            Grid.SetColumnSpan(headerSpacer, 2);
            headerGrid.Children.Add(headerSpacer);

            Button closeButton = new Button();
            closeButton.TextColor = (Color)Application.Current.Resources["PrimaryDarkConstrast"];
            closeButton.BackgroundColor = Color.Transparent;
            closeButton.FontFamily = (string)Application.Current.Resources["FontIconsRegular"];
            closeButton.Text = "xx-mark";
            closeButton.SetBinding(Button.CommandProperty, "BackCommand");
            closeButton.Margin = new Thickness(0.0, 0.0, 0.0, 10.0);
            closeButton.FontSize = 25.0;
            closeButton.Padding = new Thickness(10.0, 0.0, 10.0, 0.0);
            closeButton.Opacity = 0.7;
            Grid.SetRow(closeButton, 0);
            Grid.SetColumn(closeButton, 0);
            headerGrid.Children.Add(closeButton);

            Label titleLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10.0, 0.0, 10.0, 10.0),
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            titleLabel.TextColor = (Color)Application.Current.Resources["PrimaryDarkConstrast"];
            Grid.SetRow(titleLabel, 0);
            Grid.SetColumn(titleLabel, 1);
            titleLabel.Text = (string)((IMarkupExtension)new TranslateExtension { Text = "CONFIRM_ACTION" }).ProvideValue(null);
            headerGrid.Children.Add(titleLabel);
            contentGrid.Children.Add(headerGrid);

            ScrollView scrollView = new ScrollView();
            Grid.SetRow(scrollView, 1);
            Grid.SetColumn(scrollView, 0);

            Grid scrollGrid = new Grid();
            scrollGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            scrollGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20.0) });
            scrollGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20.0) });
            scrollGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid feeValueGrid = new Grid();
            Grid.SetRow(feeValueGrid, 0);
            Grid.SetColumn(feeValueGrid, 0);
            feeValueGrid.BackgroundColor = (Color)Application.Current.Resources["GreyedOutBackground"];
            feeValueGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            feeValueGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20.0) });
            feeValueGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20.0) });
            feeValueGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            BoxView topLine = new BoxView
            {
                HeightRequest = 1.0
            };
            Grid.SetRow(topLine, 0);
            Grid.SetColumn(topLine, 0);
            topLine.BackgroundColor = (Color)Application.Current.Resources["PrimaryDarkContrast"];
            topLine.Opacity = 0.6;
            topLine.Margin = new Thickness(0.0);
            feeValueGrid.Children.Add(topLine);

            Label feeValueLabel = new Label();
            Grid.SetRow(feeValueLabel, 1);
            Grid.SetColumn(feeValueLabel, 0);
            feeValueLabel.SetBinding(Label.TextProperty, "FeeValue");
            feeValueLabel.HorizontalTextAlignment = TextAlignment.Center;
            feeValueLabel.VerticalTextAlignment = TextAlignment.Start;
            feeValueLabel.TextColor = (Color)Application.Current.Resources["PrimaryDarkConstrast"];
            feeValueLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            feeValueGrid.Children.Add(feeValueLabel);

            BoxView bottomLine = new BoxView
            {
                HeightRequest = 1.0
            };
            Grid.SetRow(bottomLine, 3);
            Grid.SetColumn(bottomLine, 0);
            bottomLine.BackgroundColor = (Color)Application.Current.Resources["PrimaryDarkContrast"];
            bottomLine.Opacity = 0.6;
            bottomLine.Margin = new Thickness(0.0);
            feeValueGrid.Children.Add(bottomLine);
            scrollGrid.Children.Add(feeValueGrid);

            StackLayout activityStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            AbsoluteLayout activityLayout = new AbsoluteLayout();
            activity.SetBinding(ActivityIndicator.IsRunningProperty, "IsFee");
            activity.SetBinding(VisualElement.IsEnabledProperty, "IsFee");
            activity.SetBinding(VisualElement.IsVisibleProperty, "IsFee");
            activity.Color = Color.Blue;
            activity.BackgroundColor = Color.Transparent;
            activityLayout.Children.Add(activity);
            activityStack.Children.Add(activityLayout);
            scrollGrid.Children.Add(activityStack);

            Grid feeGrid = new Grid();
            Grid.SetRow(feeGrid, 1);
            Grid.SetColumn(feeGrid, 0);
            feeGrid.BackgroundColor = (Color)Application.Current.Resources["PrimaryButtonTextColor"];

            Grid feeInnerGrid = new Grid();
            feeInnerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10.0) });
            feeInnerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            feeInnerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            feeInnerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            Label feeLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End
            };
            feeLabel.TextColor = (Color)Application.Current.Resources["PrimaryDarkConstrast"];
            feeLabel.Margin = new Thickness(20.0, 0.0, 10.0, 0.0);
            feeLabel.Text = (string)((IMarkupExtension)new TranslateExtension { Text = "FEE_LABEL" }).ProvideValue(null);
            feeLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            Grid.SetRow(feeLabel, 0);
            Grid.SetColumn(feeLabel, 0);
            feeInnerGrid.Children.Add(feeLabel);

            Label feeDetailLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            feeDetailLabel.TextColor = (Color)Application.Current.Resources["PrimaryDarkContrast"];
            feeDetailLabel.Margin = new Thickness(10.0, 0.0, 20.0, 0.0);
            feeDetailLabel.SetBinding(Label.TextProperty, "FeeValue");
            feeDetailLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            Grid.SetRow(feeDetailLabel, 0);
            Grid.SetColumn(feeDetailLabel, 1);
            feeInnerGrid.Children.Add(feeDetailLabel);

            BoxView feeLine = new BoxView();
            Grid.SetRow(feeLine, 1);
            Grid.SetColumn(feeLine, 0);
            Grid.SetColumnSpan(feeLine, 2);
            feeLine.BackgroundColor = (Color)Application.Current.Resources["PrimaryDarkContrast"];
            feeLine.Opacity = 0.7;
            feeLine.Margin = new Thickness(20.0, 0.0, 20.0, 0.0);
            feeInnerGrid.Children.Add(feeLine);
            feeGrid.Children.Add(feeInnerGrid);
            scrollGrid.Children.Add(feeGrid);

            Grid amountGrid = new Grid();
            Grid.SetRow(amountGrid, 2);
            Grid.SetColumn(amountGrid, 0);
            amountGrid.BackgroundColor = (Color)Application.Current.Resources["PrimaryButtonTextColor"];

            Grid amountInnerGrid = new Grid();
            amountInnerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10.0) });
            amountInnerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            amountInnerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            amountInnerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            Label amountLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End
            };
            amountLabel.TextColor = (Color)Application.Current.Resources["PrimaryDarkConstrast"];
            amountLabel.Margin = new Thickness(20.0, 0.0, 10.0, 0.0);
            amountLabel.Text = (string)((IMarkupExtension)new TranslateExtension { Text = "AMOUNT_LABEL" }).ProvideValue(null);
            amountLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            Grid.SetRow(amountLabel, 0);
            Grid.SetColumn(amountLabel, 0);
            amountInnerGrid.Children.Add(amountLabel);

            Label amountValueLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            amountValueLabel.TextColor = (Color)Application.Current.Resources["PrimaryDarkContrast"];
            amountValueLabel.Margin = new Thickness(10.0, 0.0, 20.0, 0.0);
            amountValueLabel.SetBinding(Label.TextProperty, "Amount");
            amountValueLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            Grid.SetRow(amountValueLabel, 0);
            Grid.SetColumn(amountValueLabel, 1);
            amountInnerGrid.Children.Add(amountValueLabel);

            BoxView amountLine = new BoxView();
            Grid.SetRow(amountLine, 1);
            Grid.SetColumn(amountLine, 0);
            Grid.SetColumnSpan(amountLine, 2);
            amountLine.BackgroundColor = (Color)Application.Current.Resources["PrimaryDarkContrast"];
            amountLine.Opacity = 0.7;
            amountLine.Margin = new Thickness(20.0, 0.0, 20.0, 0.0);
            amountInnerGrid.Children.Add(amountLine);
            amountGrid.Children.Add(amountInnerGrid);
            scrollGrid.Children.Add(amountGrid);

            Grid.SetRow(textArea, 3);
            Grid.SetColumn(textArea, 0);
            textArea.SetBinding(Editor.TextProperty, "Memo");
            textArea.Margin = new Thickness(20.0, 0.0, 20.0, 0.0);
            textArea.BackgroundColor = (Color)Application.Current.Resources["PrimaryButtonTextColor"];
            textArea.TextColor = (Color)Application.Current.Resources["PrimaryDarkerContrast"];
            textArea.Placeholder = (string)((IMarkupExtension)new TranslateExtension { Text = "MEMO" }).ProvideValue(null);
            textArea.PlaceholderColor = (Color)Application.Current.Resources["PrimaryDarkContrast"];
            scrollGrid.Children.Add(textArea);
            scrollView.Content = scrollGrid;
            contentGrid.Children.Add(scrollView);

            confirmBtn.HeightRequest = 55.0;
            confirmBtn.GradientColorOrientation = GradientButton.GradientOrientation.Horizontal;
            confirmBtn.BackgroundColor = Color.Transparent;
            confirmBtn.SetBinding(Button.CommandProperty, "ConfirmCommand");
            confirmBtn.StartColor = (Color)Application.Current.Resources["PrimaryGradientColor1"];
            confirmBtn.EndColor = (Color)Application.Current.Resources["PrimaryGradientColor2"];
            Grid.SetRow(confirmBtn, 2);
            Grid.SetColumn(confirmBtn, 0);
            confirmBtn.TextColor = (Color)Application.Current.Resources["PrimaryButtonTextColor"];
            confirmBtn.Text = (string)((IMarkupExtension)new TranslateExtension { Text = "SEND" }).ProvideValue(null);
            contentGrid.Children.Add(confirmBtn);

            popupFrameRadius.Content = contentGrid;
            Content = popupFrameRadius;
        }
    }
}
