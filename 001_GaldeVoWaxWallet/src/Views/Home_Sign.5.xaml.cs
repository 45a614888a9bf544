using GaldeVo.WaxWallet.Elements;
using Xamarin.Forms;


namespace GaldeVo.WaxWallet.Views
{
    public partial class Home_Sign : PopupFrameRadius
    {
        private sealed class CellTemplates
        {
            internal sealed class CellTemplateScope
            {
                /// <summary>
                /// Each call builds a new ViewCell, so no two rows share label instances; the
                /// labels bind to the row item's ColA and ColB.
                /// </summary>
                internal object LoadDataTemplate()
                {
                    Grid grid = new Grid { HorizontalOptions = LayoutOptions.CenterAndExpand };
                    // Two equal star columns give the description and the details half the width
                    // each.
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    Label lblleft = new Label { HorizontalTextAlignment = TextAlignment.Start };
                    Label lblright = new Label { HorizontalTextAlignment = TextAlignment.Start };

                    Grid.SetColumn(lblleft, 0);
                    // The binding path is a string resolved only at runtime, so if the row item
                    // lacks ColA, the label stays blank without raising an error.
                    lblleft.SetBinding(Label.TextProperty, "ColA");
                    grid.Children.Add(lblleft);

                    Grid.SetColumn(lblright, 1);
                    lblright.SetBinding(Label.TextProperty, "ColB");
                    grid.Children.Add(lblright);

                    StackLayout stack = new StackLayout { HorizontalOptions = LayoutOptions.CenterAndExpand };
                    stack.Children.Add(grid);

                    ViewCell viewCell = new ViewCell { View = stack };

                    return viewCell;
                }
            }
        }
    }
}
