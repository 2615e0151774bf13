/*
 * Turns a received broadcast's "alert" extra into an in-app dialog titled with the translated app
 * name.
 */
using Android.Content;
using BelreMex.Localization;

namespace BelreMex.Droid.Notification
{
    /// <summary>
    /// Shows a received push alert in the running app.
    /// </summary>
    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class PopupDisplayer : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            var message = intent.GetStringExtra("alert");
            // The dialog is shown on the UI thread, and when there is no app or main page nothing
            // appears.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                Xamarin.Forms.Application.Current?.MainPage?.DisplayAlert(Translate.Get("AppName"), message, "OK"));
        }
    }
}
