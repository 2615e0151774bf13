/*
 * Keeps the user's preferences in IDataStore and, once the device has a server-issued UserId,
 * mirrors the language, push settings and device token to the server. Each property reads the
 * store on every access, so it reflects the last write. ChangePushSetting writes the new values
 * first and then sends them; if the send fails, it writes the previous values back. SendAsync
 * rebuilds the request from the JSON that SignUp saved, posts it to register/device, and stores
 * the server's reply through SignUp again, so a registered send needs that saved JSON.
 */
using System.Linq;
using System.Threading.Tasks;
using BelreMex.Items;
using BelreMex.Services;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace BelreMex.Setting
{
    /// <summary>
    /// 利用者の設定 (端末に保存し、登録後はサーバーにも送る)
    /// </summary>
    public class UserSetting
    {
        /// <summary>
        /// Supported language codes; Lang never returns a stored or device language outside this
        /// list.
        /// </summary>
        static readonly string[] Languages = { "ja", "en", "zh", "ko" };

        /// <summary>
        /// Resolved on every use rather than cached, so the platform implementation has to be
        /// registered before any property is read.
        /// </summary>
        static IDataStore Store => DependencyService.Get<IDataStore>();

        /// <summary>表示言語 (ja / en / zh / ko)。未設定なら端末の言語、対応外なら日本語</summary>
        public string Lang
        {
            get
            {
                // An empty or unsupported stored value falls through to the device UI language:
                // with nothing stored, a device set to "en" gives "en" and one set to "fr" gives
                // "ja".
                var lang = Store.GetString("Lang", "");
                if (Languages.Contains(lang)) return lang;
                var device = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                return Languages.Contains(device) ? device : "ja";
            }
        }

        /// <summary>サーバーから与えられたユーザーID (未登録なら空)</summary>
        public string UserId => Store.GetString("UserId", "");

        /// <summary>
        /// Written only by SignUp from the server reply; empty until then.
        /// </summary>
        public string PersonId => Store.GetString("PersonId", "");

        /// <summary>安否情報の名前・性別 (0:未選択 1:男性 2:女性 3:その他)・電話・位置情報を送るか・メモ</summary>
        public string SendName => Store.GetString("SendName", "");
        /// <summary>
        /// Kept as the raw number passed to ChangeInfo, with no range check, so values outside 0 to
        /// 3 are stored as given.
        /// </summary>
        public int Sex => Store.GetInt("Sex", 0);
        public string Tel => Store.GetString("Tel", "");
        /// <summary>
        /// Defaults to false, so location sending stays off until the user turns it on.
        /// </summary>
        public bool IsLocationSend => Store.GetBool("IsLocationSend", false);
        public string Memo => Store.GetString("Memo", "");

        /// <summary>防災情報のプッシュ通知を受け取るか</summary>
        public bool IsRecivedBousaiMail => Store.GetBool("IsRecivedBousaiMail", true);

        /// <summary>お知らせのプッシュ通知を受け取るか</summary>
        public bool IsRecivedNotice => Store.GetBool("IsRecivedNotice", true);

        /// <summary>防災マップの地図の種類 (MapType の値)</summary>
        public int MapTypeBousai => Store.GetInt("MapTypeBousai", 0);

        /// <summary>防災マップの地図の種類を保存する</summary>
        public void ChangeMapTypeBousai(int mapType)
        {
            // Saved locally only; unlike the push settings, the map type is not sent to the
            // server.
            Store.SetInt("MapTypeBousai", mapType);
        }

        /// <summary>
        /// 言語とプッシュ通知の設定を保存する。sendToServer なら登録済みの利用者情報をサーバーへ送る
        /// </summary>
        /// <returns>保存できた場合True</returns>
        public async Task<bool> ChangePushSetting(string lang, bool bousaiMail, bool notice, bool sendToServer)
        {
            // Snapshot taken before Save overwrites the values, so a failed send can restore them.
            var before = new { Lang, IsRecivedBousaiMail, IsRecivedNotice };
            Save(lang, bousaiMail, notice);
            // With sendToServer false the send is skipped and the call returns true right after
            // saving; SendAsync also returns true for an unregistered user.
            if (!sendToServer || await SendAsync())
            {
                return true;
            }
            // The rollback restores only the three local values.
            Save(before.Lang, before.IsRecivedBousaiMail, before.IsRecivedNotice);
            return false;
        }

        /// <summary>防災情報のプッシュ通知の設定を変えてサーバーへ送る</summary>
        /// <returns>送れなかった場合は元に戻してFalse</returns>
        public Task<bool> ChangeRecivedBousaiMail(bool isRecived)
        {
            // Passes the current language and notice flag unchanged, so only the mail flag differs
            // from what is stored.
            return ChangePushSetting(Lang, isRecived, IsRecivedNotice, true);
        }

        /// <summary>お知らせのプッシュ通知の設定を変えてサーバーへ送る</summary>
        /// <returns>送れなかった場合は元に戻してFalse</returns>
        public Task<bool> ChangeRecivedNotice(bool isRecived)
        {
            return ChangePushSetting(Lang, IsRecivedBousaiMail, isRecived, true);
        }

        /// <summary>
        /// プッシュ通知のトークンを保存し、登録済みならサーバーへ送る
        /// </summary>
        public async Task ChangeDeviceToken(string token)
        {
            // The token is stored before sending, so it is kept even if the send fails; the send
            // result is ignored and nothing is rolled back.
            Store.SetString("DeviceToken", token);
            await SendAsync();
        }

        /// <summary>
        /// 登録結果を保存する
        /// </summary>
        public void SignUp(UserSettingItems items)
        {
            // The whole item set is kept as JSON because SendAsync deserializes it as the base of
            // every later request.
            Store.SetString("UserSettings", JsonConvert.SerializeObject(items));
            Store.SetString("UserId", items.UserId);
            Store.SetString("PersonId", items.PersonId);
        }

        /// <summary>安否情報のプロフィールを保存する</summary>
        public void ChangeInfo(string name, int sex, string tel, bool isLocationSend, string memo)
        {
            Store.SetString("SendName", name);
            Store.SetInt("Sex", sex);
            Store.SetString("Tel", tel);
            Store.SetBool("IsLocationSend", isLocationSend);
            Store.SetString("Memo", memo);
        }

        void Save(string lang, bool bousaiMail, bool notice)
        {
            Store.SetString("Lang", lang);
            Store.SetBool("IsRecivedBousaiMail", bousaiMail);
            Store.SetBool("IsRecivedNotice", notice);
        }

        /// <summary>
        /// 保存中の設定を利用者情報に載せてサーバーへ送る (未登録なら送らない)
        /// </summary>
        async Task<bool> SendAsync()
        {
            // No UserId means not registered; this counts as success, so local-only changes are
            // accepted.
            if (string.IsNullOrEmpty(UserId)) return true;
            // Returns false when the saved settings JSON can't be read back into UserSettingItems.
            if (!Common.Functions.DeserializeObject(Store.GetString("UserSettings", ""), out UserSettingItems items)) return false;
            items.Lang = Lang;
            items.DeviceToken = Store.GetString("DeviceToken", "");
            // Push is on when either kind is on: mail true and notice false gives true; both false
            // gives false.
            items.Push = IsRecivedBousaiMail || IsRecivedNotice;
            items.PushSettings = new PushSettings { BousaiMail = IsRecivedBousaiMail, Notice = IsRecivedNotice };
            var result = await App.WebRequest.PostJsonAsync(App.WebRequest.GetUrl("register/device"), JsonConvert.SerializeObject(items), 5);
            // A reply that doesn't deserialize counts as a failed send, so ChangePushSetting rolls
            // back the local values.
            if (!Common.Functions.DeserializeObject(result, out UserSettingItems saved)) return false;
            // The server's reply replaces the saved JSON, UserId and PersonId, so values the
            // server changes are kept locally.
            SignUp(saved);
            return true;
        }
    }
}
