/*
 * Android launcher activity, locked to portrait, that initializes Forms and its plugins before
 * loading the shared App.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using BelreMex.Droid.Renderers;
using FFImageLoading.Forms.Platform;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace BelreMex.Droid
{
    /// <summary>
    /// Declaring screen size and orientation changes as handled keeps Android from recreating the
    /// activity when they occur.
    /// </summary>
    [Activity(Label = "BelreMex", Icon = "@drawable/icon", MainLauncher = true,
        ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Every plugin is initialized before LoadApplication, so the App's first page can
            // already use them.
            Rg.Plugins.Popup.Popup.Init(this);
            Forms.Init(this, savedInstanceState);
            Xamarin.FormsGoogleMaps.Init(this, savedInstanceState);
            CachedImageRenderer.Init(true);
            AiForms.Effects.Droid.Effects.Init();
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            // The saved state bundle is handed to StreetViewRenderer as a static value before the
            // App is created.
            StreetViewRenderer.Bundle = savedInstanceState;

            LoadApplication(new App());
        }
    }
}
