/*
 * Returns a Xamarin.Forms View built from a name and a file path.
 */
namespace BelreMex.Services
{
    /// <summary>
    /// ファイルを外部のビューアで開く
    /// </summary>
    public interface IPdfViewer
    {
        Xamarin.Forms.View Get(string name, string filePath);
    }
}
