// Stand-in for Android.Speech.Tts of Mono.Android: an engine that is ready at once; each utterance is reported as a device line and is done after a time that grows with its length.
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Speech.Tts
{
    public enum OperationResult { Success = 0, Error = -1, Stopped = -2 }
    public enum QueueMode { Flush = 0, Add = 1 }
    public enum LanguageAvailableResult { Available = 0, NotSupported = -2 }

    public abstract class UtteranceProgressListener : Java.Lang.Object
    {
        public abstract void OnStart(string utteranceId);
        public abstract void OnDone(string utteranceId);
        public abstract void OnError(string utteranceId);
        public virtual void OnStop(string utteranceId, bool interrupted) { }
    }

    public class TextToSpeech : Java.Lang.Object
    {
        public static int MaxSpeechInputLength => 4000;

        public interface IOnInitListener
        {
            void OnInit(OperationResult status);
        }

        UtteranceProgressListener listener;
        string current;

        public TextToSpeech(Context context, IOnInitListener listener)
        {
            DeviceHost.Post(() => listener.OnInit(OperationResult.Success));
        }

        public Java.Util.Locale Language { get; private set; }

        /// <summary>
        /// Every locale is accepted here; Android reports some languages as missing or unsupported.
        /// </summary>
        public LanguageAvailableResult SetLanguage(Java.Util.Locale loc)
        {
            Language = loc;
            return LanguageAvailableResult.Available;
        }

        public OperationResult SetOnUtteranceProgressListener(UtteranceProgressListener listener)
        {
            this.listener = listener;
            return OperationResult.Success;
        }

        public OperationResult Speak(string text, QueueMode queueMode, Bundle @params, string utteranceId)
        {
            if (text == null || text.Length > MaxSpeechInputLength) return OperationResult.Error;
            // queueMode and params are ignored: each call cuts off the current utterance as Flush
            // does, whereas Android with Add queues the text after earlier ones.
            Stop(false);
            current = utteranceId;
            DeviceEffects.Report("speak: " + text);
            listener?.OnStart(utteranceId);
            Task.Delay(Math.Clamp(text.Length * 50, 500, 3000)).ContinueWith(_ =>
            {
                lock (this)
                {
                    if (current != utteranceId) return;
                    current = null;
                }
                listener?.OnDone(utteranceId);
            });
            return OperationResult.Success;
        }

        public OperationResult Stop() => Stop(true);

        OperationResult Stop(bool report)
        {
            string stopped;
            lock (this)
            {
                stopped = current;
                current = null;
            }
            if (stopped != null)
            {
                if (report) DeviceEffects.Report("speak: stopped");
                listener?.OnStop(stopped, true);
            }
            return OperationResult.Success;
        }
    }
}
