using Android.App;
using Android.Content;
using Android.OS;
using BelreMex.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.Dependency(typeof(BelreMex.Droid.Services.OpenSettingsService))]

namespace BelreMex.Droid.Services;

public class OpenSettingsService : IOpenSettings
{
    public void OpenUrl(string url = "")
    {
        // Always opens the location source settings. The url argument is ignored. Started from the
        // application context, the activity needs a new task.
        Android.App.Application.Context.StartActivity(new Intent(Android.Provider.Settings.ActionLocationSourceSettings).AddFlags(ActivityFlags.NewTask));
    }
}
