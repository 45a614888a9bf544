/*
 * Maps a bound bool to a text alignment, with true giving Start and false giving End, and a
 * "reverse" parameter swapping the two.
 */
using System;
using System.Globalization;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.Helpers
{
    public class IsRTLConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (parameter != null && (string)parameter == "reverse")
            {
                return (bool)value ? TextAlignment.End : TextAlignment.Start;
            }

            return (bool)value ? TextAlignment.Start : TextAlignment.End;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Gives true only for Start, whatever the parameter, so the "reverse" mapping is not
            // undone here.
            return value.ToString() == TextAlignment.Start.ToString();
        }

    }
}
