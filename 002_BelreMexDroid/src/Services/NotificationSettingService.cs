/*
 * Registers the device for push notifications: a background task fetches the Firebase instance ID
 * token and hands it to App.User.ChangeDeviceToken, while Register returns at once.
 */
using Android.Gms.Extensions;
using Firebase.Iid;
using BelreMex.FrontCommon;
using BelreMex.Services;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.Dependency(typeof(BelreMex.Droid.Services.NotificationSettingService))]

namespace BelreMex.Droid.Services;

public class NotificationSettingService : INotificationSetting
{
    public void Register()
    {
        #pragma warning disable 4014
        Task.Run(async () =>
        {
            var instanceIdResult = await FirebaseInstanceId.Instance.GetInstanceId().AsAsync<IInstanceIdResult>();
            await App.User.ChangeDeviceToken(instanceIdResult.Token);
        });
        #pragma warning restore 4014
    }
}
