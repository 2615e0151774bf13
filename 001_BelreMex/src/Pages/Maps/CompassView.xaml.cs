/*
 * Rotates Arrow to point at a target by combining the bearing from current to target with the
 * device heading from the platform ICompass. Sensor events arrive off the UI thread and are
 * marshalled to Turn, while UpdateTarget calls Turn directly. Nothing turns until both a target
 * and a first heading exist.
 */
using BelreMex.Common;
using BelreMex.Services;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace BelreMex.Pages.Maps
{
    /// <summary>
    /// 現在地から目的地の方向を指す矢印。方位センサーの無い端末では動かない
    /// </summary>
    public partial class CompassView : ContentView
    {
        private readonly ICompass compass = DependencyService.Get<ICompass>();

        private Position? target;
        private Position current;
        /// <summary>端末の向き (センサーから届くまでnull)</summary>
        private double? heading;

        public CompassView()
        {
            InitializeComponent();
        }

        public void StartCompassSensors()
        {
            if (compass == null) return;
            // Removing the handler before adding it keeps repeated starts from attaching it twice;
            // if Start fails, the handler is detached again.
            compass.HeadingChanged -= Compass_HeadingChanged;
            compass.HeadingChanged += Compass_HeadingChanged;
            if (!compass.Start())
            {
                compass.HeadingChanged -= Compass_HeadingChanged;
            }
        }

        public void StopCompassSensors()
        {
            if (compass == null) return;
            compass.HeadingChanged -= Compass_HeadingChanged;
            compass.Stop();
        }

        /// <summary>
        /// 目的地と現在地を変える
        /// </summary>
        public void UpdateTarget(Position target, Position current)
        {
            this.target = target;
            this.current = current;
            Turn();
        }

        private void Compass_HeadingChanged(object sender, double heading)
        {
            this.heading = heading;
            Device.BeginInvokeOnMainThread(Turn);
        }

        /// <summary>
        /// 目的地の方位から端末の向きを引いた分だけ矢印を回す
        /// </summary>
        private void Turn()
        {
            if (target == null || heading == null) return;
            var bearing = GeoMath.GetBearing(current.Latitude, current.Longitude, target.Value.Latitude, target.Value.Longitude);
            // Adding 360 before the modulo keeps the angle non-negative: a bearing of 30 and a
            // heading of 350 give (30-350+360)%360 = 40.
            Arrow.Rotation = (bearing - heading.Value + 360) % 360;
        }
    }
}
