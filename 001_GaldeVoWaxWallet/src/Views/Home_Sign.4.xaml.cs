namespace GaldeVo.WaxWallet.Views
{
    using System.Collections.Generic;
    using System.Linq;
    using EosSharp.Core;
    using EosSharp.Core.Api.v1;
    using EosSharp.Core.Contracts;
    using EosSharp.Core.Exceptions;
    using GaldeVo.WaxWallet;
    using GaldeVo.WaxWallet.Elements;
    using GaldeVo.WaxWallet.Helpers;
    using GaldeVo.WaxWallet.Popups;
    using GaldeVo.WaxWallet.Services;
    using GaldeVo.WaxWallet.Services.Ual;
    using GaldeVo.WaxWallet.Styles;
    using GaldeVo.WaxWallet.ViewModel;
    using Newtonsoft.Json;
    using Plugin.LatestVersion;
    using Rg.Plugins.Popup.Extensions;
    using Syncfusion.Licensing;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Xaml;

    public partial class Home_Sign : PopupFrameRadius
    {
        private sealed partial class ActionTemplate
        {
            /// <summary>
            /// Builds one cell for an action: a six-row, two-column grid holding four caption/value
            /// pairs, a spanning heading and a nested list of the action's data entries.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                var grid = new Grid();
                var dataList = new ListView();

                // The cell gets its own name scope so each generated cell registers the list name
                // separately; a shared scope would reject the same name registered twice.
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);
                string listName = EncodedStrings.Table.Get(16958);
                ((INameScope)nameScope).RegisterName(listName, dataList);
                // StyleId is filled from the registered name only when empty, so a value set
                // elsewhere is kept.
                if (dataList.StyleId == null)
                {
                    dataList.StyleId = listName;
                }

                grid.BackgroundColor = (Color)FindStaticResource(EncodedStrings.Table.Get(1432), grid, cell);

                var gridLengthConverter = new GridLengthTypeConverter();
                // Rows 0 to 3 take the caption/value pairs and row 4 the heading, so five rows
                // share one height; row 5, sized separately, holds the data list.
                for (int row = 0; row < 5; row++)
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)gridLengthConverter.ConvertFromInvariantString(EncodedStrings.Table.Get(13226)) });
                }
                grid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)gridLengthConverter.ConvertFromInvariantString(EncodedStrings.Table.Get(11710)) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)gridLengthConverter.ConvertFromInvariantString(EncodedStrings.Table.Get(7834)) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)gridLengthConverter.ConvertFromInvariantString(EncodedStrings.Table.Get(7834)) });

                // Each key serves twice: as the translation key of the caption and as the binding
                // path of the value beside it, so a caption and its value always match.
                int[] fieldKeys = { 16414, 11530, 16986, 17000 };
                for (int row = 0; row < fieldKeys.Length; row++)
                {
                    Label caption = CreateCaptionLabel(fieldKeys[row], LayoutOptions.StartAndExpand, grid, cell);
                    Grid.SetRow(caption, row);
                    Grid.SetColumn(caption, 0);
                    grid.Children.Add(caption);

                    Label value = CreateValueLabel(fieldKeys[row], grid, cell);
                    Grid.SetRow(value, row);
                    Grid.SetColumn(value, 1);
                    grid.Children.Add(value);
                }

                // The heading uses the same key as the list's binding path, so its translated text
                // names the collection shown beneath it.
                Label heading = CreateCaptionLabel(17024, LayoutOptions.CenterAndExpand, grid, cell);
                Grid.SetRow(heading, 4);
                Grid.SetColumnSpan(heading, 2);
                grid.Children.Add(heading);

                dataList.HorizontalOptions = LayoutOptions.CenterAndExpand;
                dataList.VerticalOptions = LayoutOptions.CenterAndExpand;
                dataList.SetBinding(ListView.ItemsSourceProperty, EncodedStrings.Table.Get(17024));
                Grid.SetRow(dataList, 5);
                Grid.SetColumnSpan(dataList, 2);

                var itemTemplate = new DataTemplate();
                var itemLoader = new ActionDataTemplate();
                // The item loader receives this template's own objects ahead of the inherited
                // parents, so resource lookups from inside an entry search the nearest element
                // first and the outer page last.
                itemLoader.parentValues = new object[] { itemTemplate, dataList, grid, cell }.Concat(parentValues).ToArray();
                itemLoader.root = root;
                ((IDataTemplate)itemTemplate).LoadTemplate = itemLoader.LoadDataTemplate;
                dataList.ItemTemplate = itemTemplate;
                grid.Children.Add(dataList);

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Captions differ from values only in bold styling, font size and translated fixed
            /// text in place of a binding.
            /// </summary>
            private Label CreateCaptionLabel(int textKey, LayoutOptions horizontalOptions, Grid grid, ViewCell cell)
            {
                var label = new Label { HorizontalOptions = horizontalOptions };
                label.HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString(EncodedStrings.Table.Get(4640));
                label.VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString(EncodedStrings.Table.Get(4700));
                label.FontAttributes = (FontAttributes)new FontAttributesConverter().ConvertFromInvariantString(EncodedStrings.Table.Get(4872));
                label.FontSize = (double)new FontSizeConverter().ConvertFromInvariantString(EncodedStrings.Table.Get(4606));
                label.TextColor = (Color)FindStaticResource(EncodedStrings.Table.Get(1362), label, grid, cell);
                var translate = new TranslateExtension { Text = EncodedStrings.Table.Get(textKey) };
                // ProvideValue is given no service provider, so the translation is resolved once,
                // when the cell is built.
                label.Text = (string)((IMarkupExtension)translate).ProvideValue(null);
                return label;
            }

            private Label CreateValueLabel(int pathKey, Grid grid, ViewCell cell)
            {
                var label = new Label { HorizontalOptions = LayoutOptions.StartAndExpand };
                label.HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString(EncodedStrings.Table.Get(4640));
                label.VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString(EncodedStrings.Table.Get(4700));
                label.TextColor = (Color)FindStaticResource(EncodedStrings.Table.Get(1362), label, grid, cell);
                label.SetBinding(Label.TextProperty, EncodedStrings.Table.Get(pathKey));
                return label;
            }

            /// <summary>
            /// Searches the given elements, then the inherited parents, then the application,
            /// returning the first match; elements whose resources were never created are skipped
            /// without touching Resources.
            /// </summary>
            private object FindStaticResource(string key, params object[] parents)
            {
                foreach (object parent in parents.Concat(parentValues))
                {
                    if (parent is IResourcesProvider provider && provider.IsResourcesCreated && provider.Resources.TryGetValue(key, out object value))
                    {
                        return value;
                    }
                }

                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                {
                    return appValue;
                }

                // A missing key throws rather than returning null, since each caller casts the
                // result to a Color.
                throw new KeyNotFoundException(key);
            }
        }
    }
}
