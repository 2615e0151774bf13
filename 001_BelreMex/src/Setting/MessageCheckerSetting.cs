/*
 * Stores per-message "checked" flags in IDataStore under "MessageChecker." plus the message name,
 * e.g. "MessageChecker.Tutorial".
 */
using BelreMex.Services;
using Xamarin.Forms;

namespace BelreMex.Setting
{
    /// <summary>
    /// 「次回から表示しない」の確認済みフラグ
    /// </summary>
    public class MessageCheckerSetting
    {
        static IDataStore Store => DependencyService.Get<IDataStore>();

        public void SetBool(string name, bool value)
        {
            Store.SetBool("MessageChecker." + name, value);
        }
    }
}
