/*
 * Builds a localization key from ConverterParameter followed by the bound value and returns that
 * key's translated text.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using BelreMex.Localization;

namespace BelreMex.Converter
{
    /// <summary>
    /// ConverterParameter に値を続けたキーの文言に変える (ShelterClass + 1 → ShelterClass1)
    /// </summary>
    public class TranslateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null parameter or value becomes an empty string in the interpolation, so the key
            // is just the other part.
            return Translate.Get($"{parameter}{value}");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
