/*
 * Flips a bool in both directions of a binding, for example to show a view while a flag is false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.Utilities
{
    /// <summary>
    /// Binds a bool to its opposite, both ways.
    /// </summary>
    public class NegateBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value, or one that is not a bool, throws from this cast.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
