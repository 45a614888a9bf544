/*
 * Maps a bound bool to "s" or "n" and back.
 */
using Xamarin.Forms;
using System;
using System.Globalization;
using RendaNo.Wallet.EosSdk;

namespace GaldeVo.WaxWallet.Helpers
{
	public class ArrowDirConvertor : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// With parameter "n", true maps to "n"; without it, true maps to "s".
			if (parameter != null && (string)parameter == "n")
			{
				if (!(bool)value)
					return "s";
				else
					return "n";
			}
			else
			{
				if (!(bool)value)
					return "n";
				else
					return "s";
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Ignores the parameter, so it only reverses the default mapping.
			return (string)value == "s";
		}
	}
}
