/*
 * Passes the device heading to subscribers of HeadingChanged. Start registers this object as the
 * listener for the default orientation sensor at UI rate, and it returns true only if that sensor
 * is supported and enabled. Each sensor event then forwards its first value, and Stop unregisters
 * the listener.
 */
using System;
using Android.Content;
using Android.Hardware;
using BelreMex.Services;
using Application = Android.App.Application;

[assembly: Xamarin.Forms.Dependency(typeof(BelreMex.Droid.Services.CompassService))]

namespace BelreMex.Droid.Services
{
    /// <summary>
    /// The heading from the orientation sensor (azimuth, degrees from north); none on a device
    /// without a compass.
    /// </summary>
    public class CompassService : Java.Lang.Object, ICompass, ISensorEventListener
    {
        public event EventHandler<double> HeadingChanged;

        SensorManager Manager => (SensorManager)Application.Context.GetSystemService(Context.SensorService);

        public bool Start()
        {
            return Manager.RegisterListener(this, Manager.GetDefaultSensor(SensorType.Orientation), SensorDelay.Ui);
        }

        public void Stop()
        {
            Manager.UnregisterListener(this);
        }

        public void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy)
        {
        }

        public void OnSensorChanged(SensorEvent e)
        {
            // Values[0] of an orientation event is the azimuth in degrees.
            HeadingChanged?.Invoke(this, e.Values[0]);
        }
    }
}
