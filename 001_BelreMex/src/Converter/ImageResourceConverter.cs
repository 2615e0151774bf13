/*
 * Resolves an image name to the path of a downloaded images/<name>.png when that file exists, and
 * otherwise returns the name unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelreMex.Converter
{
    /// <summary>
    /// 画像名を、ダウンロード済みの画像 (images/名前.png) のパスに変える。無ければ名前のまま
    /// 名前は ConverterParameter に値 (文字列か数値のコード) を続けたもの
    /// </summary>
    public class ImageResourceConverter : IValueConverter
    {
        public static string Convert(object value, Type targetType, object parameter)
        {
            // Only string or int values add a suffix. For example, parameter "icon_" and value 3
            // give the name "icon_3"; any other value type leaves just the parameter.
            var code = value is string || value is int ? value.ToString() : "";
            // Without a parameter, the value itself is the image name.
            var name = parameter == null ? value?.ToString() : parameter + code;
            if (string.IsNullOrEmpty(name)) return null;
            var path = App.FileService.CreatePathToFile("images", name + ".png");
            // When no downloaded file exists, the plain name is returned for the image source to
            // resolve.
            return System.IO.File.Exists(path) ? path : name;
        }

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter);
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The conversion is one-way.
            throw new NotSupportedException();
        }
    }
}
