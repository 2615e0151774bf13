/*
 * Turns a local file path into an absolute file URI through Uri and passes it to WebViewPage; a
 * relative path makes the Uri constructor throw.
 */
using System;

namespace BelreMex.Pages
{
    /// <summary>
    /// 端末に保存したHTMLファイルを表示するページ
    /// </summary>
    public class LocalWebPage : WebViewPage
    {
        public LocalWebPage(string title, string filePath, bool isStaySameDomain, bool isCloseButtonVisible = true, bool isNavigate = false)
            : base(title, new Uri(filePath).AbsoluteUri, isStaySameDomain, isCloseButtonVisible, isNavigate)
        {
        }
    }
}
