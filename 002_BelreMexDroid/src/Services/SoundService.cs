/*
 * Plays one asset file at a time on a single MediaPlayer, looping until Stop. Initialize must run
 * before Play or Stop, because both use Player without a null check.
 */
using Android.Media;
using BelreMex.Services;
using Application = Android.App.Application;

[assembly: Xamarin.Forms.Dependency(typeof(BelreMex.Droid.Services.SoundService))]

namespace BelreMex.Droid.Services;

/// <summary>
/// Plays a sound from the app's assets in a loop until Stop.
/// </summary>
public class SoundService : ISound
{
    MediaPlayer Player;

    public void Initialize()
    {
        Player ??= new MediaPlayer();
    }

    public void Play(string fileName)
    {
        // Reset lets a new file replace the one already playing.
        Player.Reset();
        using (var afd = Application.Context.Assets.OpenFd(fileName))
        {
            Player.SetDataSource(afd);
        }
        Player.Looping = true;
        Player.Prepare();
        Player.Start();
    }

    public void Stop()
    {
        if (Player.IsPlaying) Player.Stop();
    }
}
