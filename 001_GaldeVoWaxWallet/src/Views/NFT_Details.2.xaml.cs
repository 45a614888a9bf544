using GaldeVo.WaxWallet.Database.Tables;
using GaldeVo.WaxWallet.Elements;
using GaldeVo.WaxWallet.Extensions;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.Services;
using GaldeVo.WaxWallet.Statics;
using GaldeVo.WaxWallet.ViewModels;
using Newtonsoft.Json;
using Octane.Xamarin.Forms.VideoPlayer;
using Octane.Xamarin.Forms.VideoPlayer.Constants;
using RendaNo.EosSdk.ClassModels;
using RendaNo.EosSdk.Enums;
using RendaNo.EosSdk.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NFT_Details : ContentPage
    {
        public NFT_Details()
        {
            // Assigns every named field, such as backBtn and nftDetailsList, so nothing may touch
            // them before this call.
            InitializeComponent();
        }

        /// <summary>
        /// Builds the whole page in code, taking resource keys, binding paths and layout strings
        /// from StringTable by id. The image frame and video frame bind visibility to the same
        /// path, with the image frame's going through a converter.
        /// </summary>
        private void InitializeComponent()
        {
            object Resource(int id) => Application.Current.Resources[StringTable.Get(id)];
            string Translate(int id) => (string)new TranslateExtension { Text = StringTable.Get(id) }.ProvideValue(null);
            GridLength Length(int id) => (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString(StringTable.Get(id));
            TextAlignment Alignment(int id) => (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString(StringTable.Get(id));
            double FontSize(int id) => (double)new FontSizeConverter().ConvertFromInvariantString(StringTable.Get(id));
            FontAttributes Attributes(int id) => (FontAttributes)new FontAttributesConverter().ConvertFromInvariantString(StringTable.Get(id));

            Resources = new ResourceDictionary();
            Resources.Add(StringTable.Get(4188), new IsRTLConvertor());
            BackgroundImageSource = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString(StringTable.Get(4220));

            var popupFrame = new PopupFrameRadius
            {
                BackgroundColor = (Color)Resource(1388),
                Padding = new Thickness(0),
                Margin = new Thickness(0, 35, 0, 0)
            };
            popupFrame.SetValue(PopupFrameRadius.CornerRadiusProperty, new CornerRadiusTypeConverter().ConvertFromInvariantString(StringTable.Get(4488)));

            var mainGrid = new Grid();
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = Length(18660) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = Length(4800) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = Length(5646) });

            // Header: back button, owner avatar and asset name, asset image or video
            var headerGrid = new Grid
            {
                Padding = new Thickness(0, 0, 0, 0),
                FlowDirection = (FlowDirection)new FlowDirectionConverter().ConvertFromInvariantString(StringTable.Get(4530)),
                Margin = new Thickness(5, 10, 5, 0),
                BackgroundColor = Color.Transparent
            };
            Grid.SetRow(headerGrid, 0);
            Grid.SetColumn(headerGrid, 0);
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = Length(13226) });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = Length(18670) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = Length(6268) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = Length(15930) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = Length(18680) });

            backBtn = new Button
            {
                FontSize = FontSize(4606),
                Opacity = 0.7,
                TextColor = (Color)Resource(1376),
                BackgroundColor = Color.Transparent,
                FontFamily = (string)Resource(3412),
                Text = StringTable.Get(3910)
            };
            backBtn.SetBinding(Button.CommandProperty, StringTable.Get(4614));
            Grid.SetRow(backBtn, 0);
            Grid.SetColumn(backBtn, 0);
            headerGrid.Children.Add(backBtn);

            var spacerGrid = new Grid();
            Grid.SetRow(spacerGrid, 0);
            Grid.SetColumn(spacerGrid, 1);
            headerGrid.Children.Add(spacerGrid);

            var ownerFrame = new Frame
            {
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            Grid.SetRow(ownerFrame, 0);
            Grid.SetColumn(ownerFrame, 2);

            var ownerStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0)
            };

            imageFrame = new Frame
            {
                HasShadow = false,
                BackgroundColor = (Color)Resource(1388),
                BorderColor = (Color)Resource(1410),
                CornerRadius = 100f,
                Margin = new Thickness(5, 0, 5, 0),
                Padding = new Thickness(2),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 50,
                WidthRequest = 50
            };
            accountImage = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 50,
                HeightRequest = 50,
                Margin = new Thickness(5)
            };
            accountImage.SetBinding(Image.SourceProperty, StringTable.Get(18690));
            imageFrame.Content = accountImage;
            ownerStack.Children.Add(imageFrame);

            var ownerSeparator = new BoxView
            {
                Margin = new Thickness(1.5, 0, 1.5, 0),
                WidthRequest = 1,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = (Color)Resource(1410)
            };
            ownerStack.Children.Add(ownerSeparator);

            assetName = new Label
            {
                HorizontalTextAlignment = Alignment(4700),
                VerticalTextAlignment = Alignment(4640),
                FontSize = FontSize(6502),
                TextColor = (Color)Resource(1362),
                WidthRequest = 200
            };
            assetName.SetBinding(Label.TextProperty, StringTable.Get(18718));
            ownerStack.Children.Add(assetName);

            ownerFrame.Content = ownerStack;
            headerGrid.Children.Add(ownerFrame);

            assetImgFrame = new Frame
            {
                HasShadow = false,
                BackgroundColor = (Color)Resource(1388),
                BorderColor = (Color)Resource(1410),
                CornerRadius = 100f,
                Margin = new Thickness(5, 0, 5, 0),
                Padding = new Thickness(2),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 150,
                WidthRequest = 150
            };
            assetImgFrame.SetBinding(IsVisibleProperty, new Binding(StringTable.Get(18742), converter: (IValueConverter)Resource(2914)));
            Grid.SetRow(assetImgFrame, 1);
            Grid.SetColumn(assetImgFrame, 0);
            Grid.SetColumnSpan(assetImgFrame, 3);

            assetImage = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 100,
                HeightRequest = 100,
                Margin = new Thickness(5),
                Aspect = Aspect.AspectFill
            };
            assetImage.SetBinding(Image.SourceProperty, StringTable.Get(18690));
            var assetImageTap = new TapGestureRecognizer();
            assetImageTap.SetBinding(TapGestureRecognizer.CommandProperty, StringTable.Get(18772));
            assetImageTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, StringTable.Get(18690));
            assetImage.GestureRecognizers.Add(assetImageTap);
            assetImgFrame.Content = assetImage;
            headerGrid.Children.Add(assetImgFrame);

            assetVideoFrame = new Frame
            {
                HasShadow = false,
                BackgroundColor = (Color)Resource(1388),
                BorderColor = (Color)Resource(1410),
                CornerRadius = 100f,
                Margin = new Thickness(5, 0, 5, 0),
                Padding = new Thickness(2),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 150,
                WidthRequest = 150
            };
            assetVideoFrame.SetBinding(IsVisibleProperty, StringTable.Get(18742));
            Grid.SetRow(assetVideoFrame, 1);
            Grid.SetColumn(assetVideoFrame, 0);
            Grid.SetColumnSpan(assetVideoFrame, 3);

            assetVideo = new VideoPlayer
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 100,
                HeightRequest = 100,
                Margin = new Thickness(5)
            };
            assetVideo.SetBinding(VideoPlayer.SourceProperty, StringTable.Get(18806));
            assetVideo.SetValue(VideoPlayer.AutoPlayProperty, true);
            assetVideo.SetValue(VideoPlayer.FillModeProperty, FillMode.ResizeAspectFill);
            assetVideo.SetValue(VideoPlayer.DisplayControlsProperty, false);
            var assetVideoTap = new TapGestureRecognizer();
            assetVideoTap.SetBinding(TapGestureRecognizer.CommandProperty, StringTable.Get(18838));
            assetVideo.GestureRecognizers.Add(assetVideoTap);
            assetVideoFrame.Content = assetVideo;
            headerGrid.Children.Add(assetVideoFrame);

            mainGrid.Children.Add(headerGrid);

            // Body: explorer button, details tab and details list
            var contentGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                BackgroundColor = (Color)Resource(1432)
            };
            Grid.SetRow(contentGrid, 1);
            Grid.SetColumn(contentGrid, 0);
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = Length(18872) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = Length(4788) });

            var tabsHostGrid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            Grid.SetRow(tabsHostGrid, 0);
            Grid.SetColumn(tabsHostGrid, 0);

            var tabsGrid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            Grid.SetRow(tabsGrid, 0);
            Grid.SetColumn(tabsGrid, 0);
            tabsGrid.RowDefinitions.Add(new RowDefinition { Height = Length(4816) });
            tabsGrid.RowDefinitions.Add(new RowDefinition { Height = Length(4816) });
            tabsGrid.RowDefinitions.Add(new RowDefinition { Height = Length(4788) });

            var explorerGrid = new Grid();
            Grid.SetRow(explorerGrid, 0);
            Grid.SetColumn(explorerGrid, 0);
            var explorerBtn = new Button
            {
                Text = Translate(18882),
                BorderColor = Color.LightGray,
                BorderWidth = 1,
                BackgroundColor = (Color)Resource(1432)
            };
            explorerBtn.Clicked += ViewOnExplorer_Clicked;
            explorerGrid.Children.Add(explorerBtn);
            tabsGrid.Children.Add(explorerGrid);

            nftDetailsBtn = new Grid { Margin = new Thickness(0) };
            Grid.SetRow(nftDetailsBtn, 1);
            Grid.SetColumn(nftDetailsBtn, 0);
            nftDetailsBtn.ColumnDefinitions.Add(new ColumnDefinition { Width = Length(11844) });
            var detailsTabLabel = new Label
            {
                FontSize = FontSize(4714),
                Text = Translate(18914),
                FontAttributes = Attributes(4872),
                VerticalTextAlignment = Alignment(4640),
                HorizontalTextAlignment = Alignment(4640),
                TextColor = (Color)Resource(1362)
            };
            Grid.SetRow(detailsTabLabel, 0);
            Grid.SetColumn(detailsTabLabel, 0);
            nftDetailsBtn.Children.Add(detailsTabLabel);
            tabsGrid.Children.Add(nftDetailsBtn);

            tabTransactionsSelected = new Frame
            {
                Padding = new Thickness(0),
                HasShadow = false,
                Margin = new Thickness(0),
                HeightRequest = 2
            };
            Grid.SetRow(tabTransactionsSelected, 2);
            Grid.SetColumn(tabTransactionsSelected, 0);
            tabsGrid.Children.Add(tabTransactionsSelected);

            tabsHostGrid.Children.Add(tabsGrid);
            contentGrid.Children.Add(tabsHostGrid);

            tabbsDetails = new Grid { Padding = new Thickness(0) };
            Grid.SetRow(tabbsDetails, 1);
            Grid.SetColumn(tabbsDetails, 0);

            var detailsOuterGrid = new Grid
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0)
            };
            detailsOuterGrid.RowDefinitions.Add(new RowDefinition { Height = Length(4788) });

            var detailsGrid = new Grid { BackgroundColor = (Color)Resource(1432) };
            Grid.SetRow(detailsGrid, 0);
            Grid.SetColumn(detailsGrid, 0);
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = Length(4788) });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = Length(10130) });

            var detailsSeparator = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = (Color)Resource(1410),
                Opacity = 0.6
            };
            Grid.SetRow(detailsSeparator, 0);
            Grid.SetColumn(detailsSeparator, 0);
            detailsGrid.Children.Add(detailsSeparator);

            nftDetailsList = new ListView
            {
                RowHeight = 60,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None
            };
            Grid.SetRow(nftDetailsList, 1);
            Grid.SetColumn(nftDetailsList, 0);
            var itemTemplate = new DataTemplate();
            var itemTemplateLoader = new DetailsItemTemplate
            {
                parentValues = new object[] { itemTemplate, nftDetailsList, detailsGrid, detailsOuterGrid, tabbsDetails, contentGrid, mainGrid, popupFrame, this },
                root = this
            };
            ((IDataTemplate)itemTemplate).LoadTemplate = itemTemplateLoader.LoadDataTemplate;
            nftDetailsList.ItemTemplate = itemTemplate;
            detailsGrid.Children.Add(nftDetailsList);

            detailsOuterGrid.Children.Add(detailsGrid);
            tabbsDetails.Children.Add(detailsOuterGrid);
            contentGrid.Children.Add(tabbsDetails);
            mainGrid.Children.Add(contentGrid);

            // Footer: transfer button
            var footerGrid = new Grid { BackgroundColor = (Color)Resource(1388) };
            Grid.SetRow(footerGrid, 2);
            Grid.SetColumn(footerGrid, 0);

            transferBtn = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 200,
                HeightRequest = 60
            };
            Grid.SetColumn(transferBtn, 0);
            transferBtn.RowDefinitions.Add(new RowDefinition { Height = Length(13948) });

            var transferBackground = new GradientRadiusButton
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                BorderWidth = 0,
                CornerRadius = 100
            };
            Grid.SetRow(transferBackground, 0);
            Grid.SetColumn(transferBackground, 0);
            transferBtn.Children.Add(transferBackground);

            var transferIcon = new Label
            {
                Margin = new Thickness(20, 0, 0, 0),
                FontSize = FontSize(4656),
                FontFamily = (string)Resource(3672),
                Text = StringTable.Get(18120),
                FontAttributes = Attributes(4872),
                VerticalTextAlignment = Alignment(4640),
                HorizontalTextAlignment = Alignment(4700),
                TextColor = (Color)Resource(1388)
            };
            Grid.SetRow(transferIcon, 0);
            transferBtn.Children.Add(transferIcon);

            var transferLabel = new Label
            {
                FontSize = FontSize(4606),
                Text = Translate(18938),
                FontAttributes = Attributes(4872),
                VerticalTextAlignment = Alignment(4640),
                HorizontalTextAlignment = Alignment(4640),
                TextColor = (Color)Resource(1388)
            };
            Grid.SetRow(transferLabel, 0);
            transferBtn.Children.Add(transferLabel);

            footerGrid.Children.Add(transferBtn);
            mainGrid.Children.Add(footerGrid);

            popupFrame.Content = mainGrid;
            Content = popupFrame;
        }
    }
}
