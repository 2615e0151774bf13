/*
 * Looks up UI strings in the AppResources resource set for the culture named by App.User.Lang. A
 * markup extension whose content property is Key exposes the same lookup to XAML.
 */
using System;
using System.Globalization;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelreMex.Localization
{
    /// <summary>
    /// 表示文言を利用者の言語 (ja / en / zh / ko) で返すクラス
    /// </summary>
    public static class Translate
    {
        static readonly ResourceManager Resources = new ResourceManager("BelreMex.Resx.AppResources", typeof(Translate).Assembly);

        /// <summary>
        /// 文言を取得する。見つからないキーはそのまま返す
        /// </summary>
        public static string Get(string key)
        {
            // A new CultureInfo is built from App.User.Lang on every call, so a null or unknown
            // name throws. A key missing from every fallback resource comes back unchanged:
            // Get("Close") with no entry shows "Close".
            return Resources.GetString(key, new CultureInfo(App.User.Lang)) ?? key;
        }
    }

    /// <summary>
    /// XAMLの {l:Translate Key=X} と {l:Translate X}
    /// </summary>
    [ContentProperty("Key")]
    public class TranslateExtension : IMarkupExtension<string>
    {
        public string Key { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider)
        {
            return Translate.Get(Key);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
