/*
 * Drives the Firebase messaging service against a started app and a local server. The first test
 * follows the token the app fetched into the server's store, then does the same for a token handed
 * to OnNewToken. The second feeds data messages in and checks the dialog text and the alarm logged
 * for PopupDisplayer.
 */
using System.Collections.Generic;
using System.IO;
using Android.Runtime;
using BelreMex.Droid.Notification;
using Firebase.Messaging;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace BelreMex.Tests
{
    public class PushTests
    {
        [Fact]
        public void TheDeviceTokenReachesTheUsersRecord()
        {
            using var server = new Server();
            var folder = Device.NewFolder();
            StartUpTests.FirstLaunch(folder);
            var file = Path.Combine(folder, "firebase_token");
            Device.WaitFor(() => File.Exists(file), "no token was fetched");
            var token = File.ReadAllText(file).Trim();
            // The token must appear in the server's store file as a DeviceToken JSON property with
            // exactly that value.
            Device.WaitFor(() => File.ReadAllText(server.Store).Contains($"\"DeviceToken\": \"{token}\""), "the token did not reach the server");

            new FirebaseMessagingServiceImpl().OnNewToken("new-token");
            Device.WaitFor(() => File.ReadAllText(server.Store).Contains("\"DeviceToken\": \"new-token\""), "the new token did not reach the server");
        }

        [Fact]
        public void AMessageIsShownThroughPopupDisplayerWithItsExtras()
        {
            using var server = new Server();
            StartUpTests.FirstLaunch(Device.NewFolder());
            // Drains the effects logged during start-up, so the alarm check below sees only what
            // the message caused.
            DeviceEffects.Take();
            new FirebaseMessagingServiceImpl().OnMessageReceived(new RemoteMessage(new Dictionary<string, string>
            {
                ["id"] = "12", ["type"] = "bousai_mail", ["message"] = "Heavy rain warning", ["city_code"] = "999001"
            }));
            var alert = Device.WaitDialog();
            Assert.Equal("Heavy rain warning", alert.Message);
            Assert.Contains(DeviceEffects.Take(), line => line.StartsWith("alarm: " + typeof(PopupDisplayer).FullName));
            MainLoop.Invoke(() => alert.Answer("OK"));

            // A message with no data at all still opens a dialog, and its message is empty.
            new FirebaseMessagingServiceImpl().OnMessageReceived(new RemoteMessage(new Dictionary<string, string>()));
            Assert.Equal("", Device.WaitDialog().Message);
        }
    }
}
