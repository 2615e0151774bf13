using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace BelreMex
{
    /// <summary>
    /// アプリ問題再現ロガー
    /// </summary>
    public class AppLogger
    {
        // ログ送信先
        private const string LOG_URL = "https://logs.example/applog";

        // 追記するURLフォーマット
        private const string APPEND_FORMAT = "/{0}";

        // タイムアウト時間
        private const int TIME_OUT = 2;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AppLogger()
        {
        }

        /// <summary>
        /// ログ書き込み
        /// </summary>
        /// <param name="funcName">処理名</param>
        /// <param name="parameters">パラメータ</param>
        public void Write(string funcName, List<string> parameters = null)
        {
            // UserIdは必須
            if (string.IsNullOrEmpty(App.User.UserId))
            {
                return;  // UserIdはアプリ再起動するまで空の場合有り
            }

            // The URL is built here, before Task.Run, so it holds the user and values as they were
            // at call time; the name and values are escaped as path segments. For example, user "u1", name "Open" and parameters "a","b" give
            // LOG_URL/u1/Open/a/b.
            StringBuilder url = new StringBuilder(256);

            url.Append(LOG_URL);
            url.AppendFormat(APPEND_FORMAT, App.User.UserId);
            url.AppendFormat(APPEND_FORMAT, Uri.EscapeDataString(funcName));

            if (parameters != null)
            {
                foreach (var value in parameters)
                {
                    url.AppendFormat(APPEND_FORMAT, Uri.EscapeDataString(value));
                }
            }

            // Runs in the background and is not awaited, so Write returns at once and the caller
            // never sees the result.
            Task.Run(async () =>
            {
                try
                {
                    // Each call makes its own client and disposes it once the request ends.
                    using (HttpClient client = new HttpClient())
                    {
                        client.Timeout = TimeSpan.FromSeconds(TIME_OUT);   // タイムアウト時間

                        client.DefaultRequestHeaders.Add("User-Agent", App.MyDevice.UserAgent);

                        client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue()
                        {
                            NoCache = true,  // キャッシュを無効化
                        };

                        // The response is not read, and any failure, including the two-second
                        // timeout, is dropped by the catch.
                        await client.GetAsync(url.ToString());
                    }
                }
                catch (Exception)
                {
                    // 何もしない
                }
            });
        }
    }
}
