using System.Threading;
using System.Threading.Tasks;

namespace BelreMex.Services
{
    /// <summary>
    /// 読み上げ
    /// </summary>
    public interface ITextToSpeech
    {
        /// <summary>読み終わるか取り消されるまで待つ</summary>
        Task SpeakAsync(string text, SpeechOptions options, CancellationToken cancelToken);
    }
}
