using Android.Content;
using Android.Widget;
using BelreMex.Services;
using Application = Android.App.Application;
using Uri = Android.Net.Uri;

[assembly: Xamarin.Forms.Dependency(typeof(BelreMex.Droid.Services.ExternalLinkService))]

namespace BelreMex.Droid.Services;

/// <summary>
/// Hands a mail or a URL to the app that takes it (mail app, LINE, browser).
/// </summary>
public class ExternalLinkService : IExternalLink
{
    public bool SendMail(string[] to, string subject, string body)
    {
        // SENDTO with a mailto: URI offers only mail apps.
        var intent = new Intent(Intent.ActionSendto, Uri.Parse("mailto:"));
        intent.PutExtra(Intent.ExtraEmail, to);
        intent.PutExtra(Intent.ExtraSubject, subject);
        intent.PutExtra(Intent.ExtraText, body);
        intent.AddFlags(ActivityFlags.NewTask);
        try
        {
            Application.Context.StartActivity(intent);
            return true;
        }
        catch (ActivityNotFoundException)
        {
            return false;
        }
    }

    public void SendUrl(string url)
    {
        var intent = new Intent(Intent.ActionView, Uri.Parse(url));
        intent.AddFlags(ActivityFlags.NewTask);
        try
        {
            Application.Context.StartActivity(intent);
        }
        catch (ActivityNotFoundException)
        {
            Toast.MakeText(Application.Context, "NoApplication", ToastLength.Short).Show();
        }
    }
}
