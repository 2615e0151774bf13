namespace BelreMex.Services
{
    /// <summary>
    /// プッシュ通知の登録
    /// </summary>
    public interface INotificationSetting
    {
        void Register();
    }
}
