using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.Views
{
	public partial class NFT_Details : ContentPage
	{
		private sealed partial class az
		{
			/// <summary>
			/// Builds one list row as a ViewCell; the shared resource lookups throw if
			/// PrimaryColor, WhiteTextColor or GrayTextColor is missing from
			/// Application.Current.Resources.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal object LoadDataTemplate()
			{
				StackLayout stackLayout = new StackLayout();
				Grid grid = new Grid();
				RowDefinition rowDefinition = new RowDefinition();
				RowDefinition rowDefinition2 = new RowDefinition();
				ColumnDefinition columnDefinition = new ColumnDefinition();
				ColumnDefinition columnDefinition2 = new ColumnDefinition();
				Label label = new Label();
				Label label2 = new Label();
				BoxView boxView = new BoxView();
				ViewCell viewCell = new ViewCell();

				stackLayout.HeightRequest = 60.0;
				grid.BackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];

				GridLengthTypeConverter gridLengthTypeConverter = new GridLengthTypeConverter();
				// Star heights split the row proportionally: 8.5 of 10 parts for the text row and
				// 1.5 for the divider row, about 51 and 9 units of the 60 requested.
				rowDefinition.Height = (GridLength)gridLengthTypeConverter.ConvertFromInvariantString("8.5*");
				grid.RowDefinitions.Add(rowDefinition);
				rowDefinition2.Height = (GridLength)gridLengthTypeConverter.ConvertFromInvariantString("1.5*");
				grid.RowDefinitions.Add(rowDefinition2);
				// Star widths 0.8 and 0.5 give the first column 0.8/1.3, about 62 percent, and the
				// second about 38 percent.
				columnDefinition.Width = (GridLength)gridLengthTypeConverter.ConvertFromInvariantString("0.8*");
				grid.ColumnDefinitions.Add(columnDefinition);
				columnDefinition2.Width = (GridLength)gridLengthTypeConverter.ConvertFromInvariantString("0.5*");
				grid.ColumnDefinitions.Add(columnDefinition2);

				label.VerticalTextAlignment = TextAlignment.Center;
				label.HorizontalTextAlignment = TextAlignment.Center;
				label.Margin = new Thickness(20.0, 0.0, 20.0, 0.0);
				// The path is resolved against each row's binding context; the second label binds
				// "Account" on that same context, not inside it.
				label.SetBinding(Label.TextProperty, new Binding("account.account"));
				label.TextColor = (Color)Application.Current.Resources["WhiteTextColor"];
				label.FontSize = 20;
				Grid.SetRow(label, 0);
				Grid.SetColumn(label, 0);
				grid.Children.Add(label);

				label2.VerticalTextAlignment = TextAlignment.Center;
				label2.HorizontalTextAlignment = TextAlignment.End;
				label2.Margin = new Thickness(20.0, 0.0, 20.0, 0.0);
				label2.SetBinding(Label.TextProperty, new Binding("Account"));
				label2.TextColor = (Color)Application.Current.Resources["GrayTextColor"];
				label2.FontSize = 18;
				label2.Opacity = 0.8;
				Grid.SetRow(label2, 0);
				Grid.SetColumn(label2, 1);
				grid.Children.Add(label2);

				Grid.SetRow(boxView, 1);
				Grid.SetColumn(boxView, 0);
				// Spans both columns so the divider runs under the whole row, inset by the same
				// 20-unit margins as the labels.
				Grid.SetColumnSpan(boxView, 2);
				boxView.Margin = new Thickness(20.0, 0.0, 20.0, 0.0);
				boxView.HeightRequest = 1.0;
				boxView.BackgroundColor = (Color)Application.Current.Resources["GrayTextColor"];
				boxView.Opacity = 0.4;
				grid.Children.Add(boxView);

				stackLayout.Children.Add(grid);
				viewCell.View = stackLayout;
				return viewCell;
			}
		}
	}
}
