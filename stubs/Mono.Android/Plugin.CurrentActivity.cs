// Stand-in for Plugin.CurrentActivity: the activity handed to Init, or set by the host.
using Android.App;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivity();

        internal static void Reset() => Current.Activity = null;

        class CurrentActivity : ICurrentActivity
        {
            public Activity Activity { get; set; }

            public void Init(Activity activity, Bundle bundle) => Activity = activity;
        }
    }

    public interface ICurrentActivity
    {
        Activity Activity { get; set; }

        void Init(Activity activity, Bundle bundle);
    }
}
