/*
 * Shared helpers: tolerant JSON parsing, reading embedded or downloaded text, downloading a ZIP
 * into the app's file area and unpacking it, alerts, UNIX time, forced layout and an offline page
 * for WebViews. The file helpers build their paths through App.FileService, so they need the App
 * constructor to have run. The JSON and download helpers report failure as false instead of
 * throwing. DownloadExtractZipFile writes to a temporary file first and only replaces the stored
 * zip once the transfer is complete.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using BelreMex.Localization;
using BelreMex.Services;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace BelreMex.Common
{
    /// <summary>
    /// 共通処理
    /// </summary>
    public static class Functions
    {
        /// <summary>
        /// With an infinite timeout, the only limit on a download is the token passed to
        /// DownloadExtractZipFile, so a long download is not cut off by the default HttpClient
        /// timeout.
        /// </summary>
        static readonly HttpClient Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        /// <summary>
        /// JSONを読み込む。読めなければ例外を出さずFalse
        /// </summary>
        public static bool DeserializeObject<T>(string json, out T value)
        {
            // Ensures value is the default on every path that returns false.
            value = default(T);
            if (string.IsNullOrEmpty(json)) return false;
            try
            {
                value = JsonConvert.DeserializeObject<T>(json);
                // A JSON literal null deserializes to null and counts as failure, so true means a
                // value was produced.
                return value != null;
            }
            catch (Exception)
            {
                // Any parse error becomes false. For example, the RESPONSE_ERROR marker from
                // WebRequest is not JSON and ends here.
                return false;
            }
        }

        /// <summary>
        /// アプリに埋め込んだリソース (BelreMex.Resources.*) の文字列。無ければnull
        /// </summary>
        public static string GetResourceFile(string manifestName)
        {
            using (var stream = typeof(Functions).Assembly.GetManifestResourceStream(manifestName))
            {
                // A missing resource name gives a null stream, so the method returns null instead
                // of throwing.
                if (stream == null) return null;
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// ダウンロードしたファイル (Personal/dirName/fileName) の文字列。無ければnull
        /// </summary>
        public static string GetDownloadFile(string dirName, string fileName)
        {
            var path = App.FileService.CreatePathToFile(dirName, fileName);
            // Returns null when the file is absent, so a caller can tell a missing file from an
            // empty one.
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        /// <summary>
        /// ZIPをダウンロードして dirName/zipFileName に保存し、extract なら dirName に展開する
        /// </summary>
        /// <returns>成功した場合True</returns>
        public static async Task<bool> DownloadExtractZipFile(string url, string dirName, string zipFileName, CancellationToken token, bool extract = true)
        {
            var dir = App.FileService.CreatePathToFile(dirName);
            var zipPath = Path.Combine(dir, zipFileName);
            // The body goes to a side file first, so a broken transfer never replaces a zip
            // already stored.
            var tempPath = zipPath + ".download";
            try
            {
                Directory.CreateDirectory(dir);
                // ResponseHeadersRead streams the body into the file instead of buffering the
                // whole response in memory.
                using (var response = await Client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token))
                {
                    // A non-success status throws into the catch below, so the method returns
                    // false.
                    response.EnsureSuccessStatusCode();
                    using (var file = File.Create(tempPath))
                    {
                        await response.Content.CopyToAsync(file);
                    }
                }
                // A cancellation that arrives after the copy still aborts here, and the catch
                // removes the temporary file.
                token.ThrowIfCancellationRequested();
                // File.Move fails when the target exists, so the old zip is deleted first.
                if (File.Exists(zipPath)) File.Delete(zipPath);
                File.Move(tempPath, zipPath);
                if (extract)
                {
                    using (var archive = ZipFile.OpenRead(zipPath))
                    {
                        foreach (var entry in archive.Entries)
                        {
                            var path = Path.GetFullPath(Path.Combine(dir, entry.FullName));
                            // An entry with an empty Name is a directory entry, whose FullName
                            // ends in a slash, so only the folder is created.
                            if (string.IsNullOrEmpty(entry.Name))
                            {
                                Directory.CreateDirectory(path);
                                continue;
                            }
                            Directory.CreateDirectory(Path.GetDirectoryName(path));
                            // overwrite is true, so files from an earlier extraction are replaced.
                            entry.ExtractToFile(path, true);
                        }
                    }
                    // The zip is kept only when extract is false.
                    File.Delete(zipPath);
                }
                return true;
            }
            catch (Exception)
            {
                // Only the temporary file is removed; files already moved or extracted stay where
                // they are.
                if (File.Exists(tempPath)) File.Delete(tempPath);
                return false;
            }
        }

        /// <summary>
        /// メッセージを表示する。isNextPage なら閉じた後に端末の位置情報の設定を開く
        /// </summary>
        public static async void ModalErrorMessage(Page page, string title, string message, bool isNextPage)
        {
            // Awaits the user closing the alert before the settings screen is opened.
            await page.DisplayAlert(title, message, Translate.Get("OK"));
            if (isNextPage)
            {
                DependencyService.Get<IOpenSettings>().OpenUrl();
            }
        }

        /// <summary>
        /// 現在のUNIX時間 (秒)
        /// </summary>
        public static long GetNowUnixTime()
        {
            // Seconds since 1970-01-01 UTC, independent of the device's time zone.
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// 画面回転などで大きさが変わったビューの子要素を配置し直す
        /// </summary>
        public static void ViewSizeChanged(object sender, EventArgs e)
        {
            (sender as Layout)?.ForceLayout();
        }

        /// <summary>
        /// 通信できない時にWebViewに表示するページ
        /// </summary>
        public static string GetNetworkPageErrorHtml()
        {
            // Both translated texts are HTML-encoded, so characters such as < or & in them cannot
            // break the markup.
            return "<html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width\"><title>"
                + WebUtility.HtmlEncode(Translate.Get("NetworkError")) + "</title></head><body style=\"text-align:center;padding-top:40px\"><p>"
                + WebUtility.HtmlEncode(Translate.Get("LoadingNetworkError")) + "</p></body></html>";
        }
    }
}
