/*
 * Reads text aloud through the platform ITextToSpeech, one item after another, with a single
 * shared static CancellationTokenSource. Pressing while speech is active cancels it and returns
 * instead of starting again, so the same button acts as a toggle. The icon shows ic_speaker_off
 * while speaking and goes back to ic_speaker_on when reading finishes or is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BelreMex.Services;
using BelreMex.Views;
using Xamarin.Forms;

namespace BelreMex.Pages
{
    /// <summary>
    /// 文章の読み上げ。読み上げ中にもう一度押すと止まる
    /// </summary>
    public static class Speakers
    {
        static CancellationTokenSource Speaking;

        /// <summary>ページの本文を読み上げる</summary>
        public static async Task OnSpeaker(Image speakerIcon, WebViewer web)
        {
            if (Stop()) return;
            var text = await web.GetJsRequested("document.body.innerText");
            await OnSpeaker(speakerIcon, new List<string> { text });
        }

        /// <summary>文章を順に読み上げる</summary>
        public static async Task OnSpeaker(Image speakerIcon, List<string> texts)
        {
            if (Stop()) return;
            var speaking = Speaking = new CancellationTokenSource();
            speakerIcon.Source = "ic_speaker_off";
            var options = new SpeechOptions { Locale = new Locale(App.User.Lang, "", App.User.Lang, App.User.Lang) };
            try
            {
                foreach (var text in texts)
                {
                    // Null or empty entries are skipped, so ["a", "", "b"] speaks two items.
                    if (string.IsNullOrEmpty(text)) continue;
                    await DependencyService.Get<ITextToSpeech>().SpeakAsync(text, options, speaking.Token);
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // The shared source is cleared only if it still belongs to this run, so a newer
                // run started after a cancel is not forgotten.
                if (Speaking == speaking) Speaking = null;
                speakerIcon.Source = "ic_speaker_on";
            }
        }

        /// <summary>読み上げ中なら止める</summary>
        static bool Stop()
        {
            if (Speaking == null) return false;
            Speaking.Cancel();
            Speaking = null;
            return true;
        }
    }
}
