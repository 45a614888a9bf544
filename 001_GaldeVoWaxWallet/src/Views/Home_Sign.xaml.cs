/*
 * Code-behind for a popup view whose bindings come from a Home_Sign_ViewModel built around the
 * page that opens it. It also holds a cell template, built in code, that shows two bound text
 * columns side by side.
 */
using GaldeVo.WaxWallet.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GaldeVo.WaxWallet.Elements;
using GaldeVo.WaxWallet.Helpers;
using Plugin.Toast;
using Newtonsoft.Json;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home_Sign : Elements.PopupFrameRadius
    {
        private Home_Sign_ViewModel ViewModel;
        public Page ParentPage { get; set; }
        public Home_Sign(Page parentPage)
        {
            InitializeComponent();
            // The opening page is stored and handed to the view model, and the view model becomes
            // the binding source for the XAML.
            ParentPage = parentPage;
            ViewModel = new Home_Sign_ViewModel(ParentPage);
            BindingContext = ViewModel;
        }

        /// <summary>
        /// This constructor leaves ViewModel, ParentPage and BindingContext unset, so the XAML
        /// bindings have no source until one is assigned.
        /// </summary>
        public Home_Sign()
        {
            InitializeComponent();
        }

        private sealed class CellTemplates
        {
            internal sealed class CellTemplateScope
            {
                /// <summary>
                /// Builds a ViewCell with two star-sized columns of equal width. The bound item
                /// needs ColA and ColB properties, or both labels stay empty.
                /// </summary>
                internal object LoadDataTemplate()
                {
                    Grid grid = new Grid { HorizontalOptions = LayoutOptions.CenterAndExpand };
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    Label lblleft = new Label { HorizontalTextAlignment = TextAlignment.Start };
                    Label lblright = new Label { HorizontalTextAlignment = TextAlignment.Start };

                    Grid.SetColumn(lblleft, 0);
                    lblleft.SetBinding(Label.TextProperty, "ColA");
                    grid.Children.Add(lblleft);

                    Grid.SetColumn(lblright, 1);
                    lblright.SetBinding(Label.TextProperty, "ColB");
                    grid.Children.Add(lblright);

                    // The grid is wrapped in a centred StackLayout, and that stack becomes the
                    // cell's view.
                    StackLayout stack = new StackLayout { HorizontalOptions = LayoutOptions.CenterAndExpand };
                    stack.Children.Add(grid);

                    ViewCell viewCell = new ViewCell { View = stack };

                    return viewCell;
                }
            }
        }
    }
}
