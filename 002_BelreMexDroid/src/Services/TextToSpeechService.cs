/*
 * Speaks text with Android's engine and lets the caller await the end of each utterance. The
 * engine is created on the first SpeakAsync, and its await on Initialized waits for OnInit. After
 * a failed init, every later call returns without speaking. Each utterance gets a fresh id and
 * completion source, and the progress callbacks complete it only for the current id. This way a
 * newer Speak, which flushes the old utterance, is not ended by the old one's callbacks.
 */
using Android.Speech.Tts;
using BelreMex.Services;
using System;
using System.Threading;
using System.Threading.Tasks;
using Application = Android.App.Application;

[assembly: Xamarin.Forms.Dependency(typeof(BelreMex.Droid.Services.TextToSpeechService))]

namespace BelreMex.Droid.Services
{
    /// <summary>
    /// Android の TextToSpeech で読み上げる。エンジンは最初の読み上げで準備する
    /// </summary>
    public class TextToSpeechService : UtteranceProgressListener, ITextToSpeech, TextToSpeech.IOnInitListener
    {
        TextToSpeech Speech;
        TaskCompletionSource<bool> Initialized;
        TaskCompletionSource<bool> Speaking;
        string Utterance;

        public async Task SpeakAsync(string text, SpeechOptions options, CancellationToken cancelToken)
        {
            if (Initialized == null)
            {
                Initialized = new TaskCompletionSource<bool>();
                Speech = new TextToSpeech(Application.Context, this);
                Speech.SetOnUtteranceProgressListener(this);
            }
            if (!await Initialized.Task) return;

            if (options?.Locale != null)
            {
                Speech.SetLanguage(new Java.Util.Locale(options.Locale.Language, options.Locale.Country ?? ""));
            }
            var speaking = Speaking = new TaskCompletionSource<bool>();
            var utterance = Utterance = Guid.NewGuid().ToString();
            // Cancelling stops the engine so the pending await can end, and
            // ThrowIfCancellationRequested afterwards turns that into a cancellation.
            using (cancelToken.Register(() => Speech.Stop()))
            {
                // 読み上げられない (長すぎる等) 時は終わりを待たない
                if (Speech.Speak(text, QueueMode.Flush, null, utterance) != OperationResult.Success) return;
                await speaking.Task;
            }
            cancelToken.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Any status other than Success leaves the engine unused by this service from then on.
        /// </summary>
        public void OnInit(OperationResult status) => Initialized.TrySetResult(status == OperationResult.Success);

        public override void OnStart(string utteranceId) { }

        public override void OnDone(string utteranceId) => Finished(utteranceId);

        public override void OnError(string utteranceId) => Finished(utteranceId);

        public override void OnStop(string utteranceId, bool interrupted) => Finished(utteranceId);

        /// <summary>読み上げ中の文が終わった (他の文の通知は無視)</summary>
        void Finished(string utteranceId)
        {
            if (utteranceId == Utterance) Speaking.TrySetResult(true);
        }
    }
}
