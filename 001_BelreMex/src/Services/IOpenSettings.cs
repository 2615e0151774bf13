/*
 * Opens the device settings screen; the url argument defaults to empty.
 */
namespace BelreMex.Services
{
    /// <summary>
    /// 端末の設定画面を開く
    /// </summary>
    public interface IOpenSettings
    {
        void OpenUrl(string url = "");
    }
}
