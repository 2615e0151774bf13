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
        public override void OnNewToken(string p0)
        {
            base.OnNewToken(p0);
            // The token upload is not awaited, so OnNewToken returns at once and any error is
            // never seen here.
            System.Threading.Tasks.Task.Run(async () =>
            {
                await BelreMex.App.User.ChangeDeviceToken(p0);
            });
        }

        public override void OnMessageReceived(RemoteMessage p0)
        {
            var context = Application.Context;
            var bundle = new Bundle();
            // Messages can arrive while no activity is running, so Forms is set up before App code
            // is used.
            Xamarin.Forms.Forms.Init(context, bundle);
            // A missing key becomes an empty string, and the numeric fields then fail to parse and
            // stay 0.
            var id = p0.Data.ContainsKey("id") ? p0.Data["id"] : "";
            var message = p0.Data.ContainsKey("message") ? p0.Data["message"] : "";
            var type = p0.Data.ContainsKey("type") ? p0.Data["type"] : "";
            var imageUrl = p0.Data.ContainsKey("image-url") ? p0.Data["image-url"] : "";
            var city = p0.Data.ContainsKey("city_code") ? p0.Data["city_code"] : "";
            var latitude = p0.Data.ContainsKey("latitude") ? p0.Data["latitude"] : "";
            var longitude = p0.Data.ContainsKey("longitude") ? p0.Data["longitude"] : "";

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

            // The popup is not shown here. The alert is handed to PopupDisplayer through a
            // broadcast.
            Intent intent = new Intent(context, typeof(PopupDisplayer));
            intent.PutExtras(bundle);
            // Each alert gets a random request code, so CancelCurrent does not replace a pending
            // intent from an earlier alert.
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(context, CreateRandomSeed(), intent, PendingIntentFlags.CancelCurrent);
            var alarmManager = context.GetSystemService(Context.AlarmService) as AlarmManager;
            // A trigger time of 0 is already in the past, so the alarm fires at once and wakes the
            // device.
            alarmManager.Set(AlarmType.RtcWakeup, 0, pendingIntent);
        }

        // Returns a non-negative request code built from four random bytes.
        private int CreateRandomSeed()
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
