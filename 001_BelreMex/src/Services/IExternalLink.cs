/*
 * Hands a mail or a URL to another app; SendUrl reports no result.
 */
namespace BelreMex.Services
{
    /// <summary>
    /// 他のアプリで送る (メール、URL)
    /// </summary>
    public interface IExternalLink
    {
        /// <returns>メールアプリを開けなかったらFalse</returns>
        bool SendMail(string[] to, string subject, string body);
        void SendUrl(string url);
    }
}
