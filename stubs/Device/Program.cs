// The device stand-in: boots the device on its data folder and launches the app's main activity as Android would.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Runtime;
using Xamarin.Forms.Platform.Android;

namespace Device;

static class Program
{
    const string Usage = "usage: dotnet run --project stubs/Device [-- --data <folder>] [--server <url>] [--location <lat>,<lng>|none|off] [--compass [<degrees>]]";

    static int Main(string[] args)
    {
        var data = "device-data";
        string location = null;
        double? heading = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else if (args[i] == "--server" && i + 1 < args.Length)
            {
                // The app's server settings, for a server stand-in started with other --urls.
                BelreMex.Common.Constants.ApiUrl = args[++i].TrimEnd('/') + "/";
                BelreMex.Common.Constants.CdnUrl = BelreMex.Common.Constants.ApiUrl + "cdn/";
                BelreMex.Common.Constants.PersonFinderUrl = BelreMex.Common.Constants.ApiUrl + "personfinder/japan/";
                BelreMex.Common.Constants.DirectionsUrl = BelreMex.Common.Constants.ApiUrl + "maps/api/directions/json";
            }
            else if (args[i] == "--location" && i + 1 < args.Length) location = args[++i];
            // The device's compass, pointing at the heading given (north by default).
            else if (args[i] == "--compass")
            {
                heading = 0;
                if (i + 1 < args.Length && double.TryParse(args[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out var h)) { heading = h; i++; }
            }
            else
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
        }
        Console.OutputEncoding = Console.InputEncoding = Encoding.UTF8;
        DeviceHost.Boot(data);
        DeviceHost.Heading = heading;
        if (location == "none") DeviceHost.Location = null;
        else if (location == "off") DeviceHost.LocationEnabled = false;
        else if (location != null)
        {
            var p = location.Split(',');
            if (p.Length != 2 || !double.TryParse(p[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                || !double.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lng))
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            DeviceHost.Location = (lat, lng);
        }
        DeviceHost.Post = MainLoop.Post;
        var shell = new Shell();
        // The launcher starts the activity the manifest marks as MAIN/LAUNCHER.
        var main = Assembly.Load("BelreMex.Droid").GetTypes()
            .Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        Activity activity;
        try
        {
            activity = MainLoop.Invoke(() =>
            {
                var a = (Activity)Activator.CreateInstance(main);
                a.PerformCreate(null);
                a.PerformResume();
                return a;
            });
        }
        catch (Exception e)
        {
            Console.WriteLine(Shell.Crash(e));
            return 1;
        }
        return shell.Run(activity);
    }
}
