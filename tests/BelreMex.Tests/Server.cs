using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using BelreMex.Common;
using Microsoft.AspNetCore.Builder;

namespace BelreMex.Tests
{
    /// <summary>The server stand-in on a port of its own, with its own store; the app is pointed at it.</summary>
    public sealed class Server : IDisposable
    {
        readonly WebApplication app;

        /// <summary>The fixture's data folder.</summary>
        public static readonly string Fixture = FindFixture();

        public string Store { get; }

        /// <param name="data">A data folder other than the fixture's.</param>
        public Server(string data = null)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Store = Path.Combine(Device.NewFolder(), "users.json");
            var args = new[] { "--urls", $"http://127.0.0.1:{port}", "--store", Store, "--data", data ?? Fixture };
            app = ServerApp.Build(args);
            app.StartAsync().Wait();
            Constants.ApiUrl = $"http://127.0.0.1:{port}/";
            Constants.CdnUrl = $"http://127.0.0.1:{port}/cdn/";
            Constants.PersonFinderUrl = $"http://127.0.0.1:{port}/personfinder/japan/";
            Constants.DirectionsUrl = $"http://127.0.0.1:{port}/maps/api/directions/json";
        }

        /// <summary>A copy of the fixture, with one file (a path under data/data) changed by the function.</summary>
        public static string FixtureWith(string path, Func<string, string> change)
        {
            var copy = Device.NewFolder();
            foreach (var file in Directory.GetFiles(Fixture, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(copy, Path.GetRelativePath(Fixture, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            var changed = Path.Combine(copy, "data", path);
            File.WriteAllText(changed, change(File.ReadAllText(changed)));
            return copy;
        }

        static string FindFixture()
        {
            var dir = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs", "Server", "data"))) dir = Path.GetDirectoryName(dir);
            return Path.Combine(dir, "stubs", "Server", "data");
        }

        public void Dispose()
        {
            app.StopAsync().Wait();
        }
    }
}
