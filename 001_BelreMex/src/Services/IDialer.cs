namespace BelreMex.Services
{
    /// <summary>
    /// 電話をかける
    /// </summary>
    public interface IDialer
    {
        bool Dial(string number);
    }
}
