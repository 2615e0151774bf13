/*
 * Handles Firebase Cloud Messaging callbacks on Android. A new registration token goes to
 * BelreMex.App.User.ChangeDeviceToken on a thread-pool task, so the callback returns without
 * waiting for it. A data message has its fields read, with empty strings for missing keys, and
 * parsed into typed values. Those values are packed into a Bundle and delivered as extras to the
 * PopupDisplayer broadcast receiver through an AlarmManager alarm that is due at once.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Firebase.Messaging;

namespace BelreMex.Droid.Notification
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseMessagingServiceImpl : FirebaseMessagingService
    {
        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);
            System.Threading.Tasks.Task.Run(async () =>
            {
                await BelreMex.App.User.ChangeDeviceToken(token);
            });
        }

        public override void OnMessageReceived(RemoteMessage remoteMessage)
        {
            var context = Application.Context;
            var bundle = new Bundle();
            // Xamarin.Forms is initialized with the application context before the payload is
            // handled; this same Bundle is then filled and becomes the intent extras.
            Xamarin.Forms.Forms.Init(context, bundle);
            var id = remoteMessage.Data.ContainsKey("id") ? remoteMessage.Data["id"] : "";
            var message = remoteMessage.Data.ContainsKey("message") ? remoteMessage.Data["message"] : "";
            var type = remoteMessage.Data.ContainsKey("type") ? remoteMessage.Data["type"] : "";
            var imageUrl = remoteMessage.Data.ContainsKey("image-url") ? remoteMessage.Data["image-url"] : "";
            var city = remoteMessage.Data.ContainsKey("city_code") ? remoteMessage.Data["city_code"] : "";
            var latitude = remoteMessage.Data.ContainsKey("latitude") ? remoteMessage.Data["latitude"] : "";
            var longitude = remoteMessage.Data.ContainsKey("longitude") ? remoteMessage.Data["longitude"] : "";

            // A failed parse leaves the default: an absent or non-numeric city_code gives 0, and
            // an absent latitude gives 0.0.
            int.TryParse(city, out int iCity);
            double.TryParse(latitude, out double dLatitude);
            double.TryParse(longitude, out double dLongitude);

            bundle.PutString("id", id);
            bundle.PutString("type", type);
            bundle.PutString("alert", message);
            bundle.PutString("image-url", imageUrl);
            bundle.PutInt("cityCode", iCity);
            bundle.PutDouble("latitude", dLatitude);
            bundle.PutDouble("longitude", dLongitude);

            Intent intent = new Intent(context, typeof(PopupDisplayer));
            intent.PutExtras(bundle);
            // A random request code keeps this PendingIntent from matching an earlier one for the
            // same receiver, so CancelCurrent does not drop a popup that is still pending.
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(context, CreateRandomRequestCode(), intent, PendingIntentFlags.CancelCurrent);
            var alarmManager = context.GetSystemService(Context.AlarmService) as AlarmManager;
            // Trigger time 0 is long past on the RTC clock, so the alarm fires immediately, waking
            // the device if needed.
            alarmManager.Set(AlarmType.RtcWakeup, 0, pendingIntent);
        }

        // Reads four random bytes as an Int32 and returns its absolute value; for example, -12345
        // becomes 12345.
        private int CreateRandomRequestCode()
        {
            var bytes = new byte[4];
            using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }
            return Math.Abs(BitConverter.ToInt32(bytes, 0));
        }
    }
}
