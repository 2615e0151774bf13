/*
 * Key-value settings storage on the device that the Setting classes resolve through
 * DependencyService; each getter takes the value to return for a missing key.
 */
namespace BelreMex.Services
{
    /// <summary>
    /// 端末に保存する設定値
    /// </summary>
    public interface IDataStore
    {
        string GetString(string key, string defValue);
        /// <summary>
        /// The default is passed as a float, while the stored and returned value is a double.
        /// </summary>
        double GetDouble(string key, float defValue);
        int GetInt(string key, int defValue);
        bool GetBool(string key, bool defValue);
        bool SetString(string key, string value);
        bool SetDouble(string key, double value);
        bool SetInt(string key, int value);
        bool SetBool(string key, bool value);
    }
}
