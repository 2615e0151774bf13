// Stand-in for Android.Media of Mono.Android: a MediaPlayer that shows what it plays as device effects.
using Android.Content.Res;
using Android.Runtime;

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        string source;
        bool prepared;

        public bool Looping { get; set; }
        public bool IsPlaying { get; private set; }

        /// <summary>
        /// Accepted in any state here; Android throws IllegalStateException unless the player is
        /// idle.
        /// </summary>
        public void SetDataSource(AssetFileDescriptor afd) => source = afd.Name;

        public void Prepare() => prepared = source != null ? true : throw new Java.Lang.IllegalStateException();

        public void Start()
        {
            if (!prepared) throw new Java.Lang.IllegalStateException();
            if (!IsPlaying) DeviceEffects.Report($"sound: playing {source}" + (Looping ? " (loop)" : ""));
            IsPlaying = true;
        }

        public void Stop()
        {
            if (IsPlaying) DeviceEffects.Report("sound: stopped");
            IsPlaying = prepared = false;
        }

        public void Reset()
        {
            Stop();
            source = null;
        }
    }
}
